/*
 * Records each object's SelectableInEditor flag by Id, then registers itself with CommandsManager
 * so that Execute sets all saved objects to one new value and Undo puts back each recorded flag.
 * Both paths pass the affected objects to the optional callback, then mark the project objects as
 * changed and raise the scene-change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvavo.DesktopEditor.Commands
{
    public class ChangeSelectabilityCommand : Command
    {
        private readonly bool _newValue;
        /// <summary>
        /// Keyed by object Id. Add throws on a repeated Id, so the input list must not hold the
        /// same object twice.
        /// </summary>
        private readonly Dictionary<int, bool> _oldValues;
        private readonly Action<List<ObjectController>> _callback;

        public ChangeSelectabilityCommand(List<ObjectController> objectControllers, bool newValue, Action<List<ObjectController>> callback = null)
        {
            _oldValues = new Dictionary<int, bool>();
            
            foreach (ObjectController objectController in objectControllers)
            {
                // Read before anything is changed, so these are the values Undo restores.
                _oldValues.Add(objectController.Id, objectController.SelectableInEditor);
            }
        
            SaveObjects(objectControllers);

            _newValue = newValue;
            _callback = callback;
            
            // Called last, once the old values, saved objects, new value and callback are all set.
            CommandsManager.AddCommand(this);
        }
        
        protected override void Execute()
        {
            List<ObjectController> objectControllers = GetObjects();

            foreach (ObjectController objectController in objectControllers)
            {
                objectController.SelectableInEditor = _newValue;
            }
            
            _callback?.Invoke(objectControllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
        protected override void Undo()
        {
            // Objects whose Id was not recorded are filtered out, so the dictionary lookup below
            // cannot miss.
            List<ObjectController> objectControllers = GetObjects().Where(x => _oldValues.ContainsKey(x.Id)).ToList();
            
            foreach (ObjectController objectController in objectControllers)
            {
                objectController.SelectableInEditor = _oldValues[objectController.Id];
            }
            
            _callback?.Invoke(objectControllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
