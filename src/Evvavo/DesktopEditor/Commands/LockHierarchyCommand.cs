/*
 * Applies one LockChildren value to several objects as an undoable command and keeps each object's
 * prior value keyed by Id. It has the same shape as the other flag commands: record in the
 * constructor, set on Execute, restore on Undo, pass the touched controllers to the callback, then
 * raise the scene-change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvavo.DesktopEditor.Commands
{
    public class LockHierarchyCommand : Command
    {
        private readonly bool _newValue;
        private readonly Dictionary<int, bool> _oldValues;
        private readonly Action<List<ObjectController>> _callback;

        public LockHierarchyCommand(List<ObjectController> objectControllers, bool newValue, Action<List<ObjectController>> callback = null)
        {
            _oldValues = new Dictionary<int, bool>();
            foreach (ObjectController o in objectControllers)
            {
                // Throws if the input list holds a duplicate Id, because Add rejects repeated
                // keys.
                _oldValues.Add(o.Id, o.LockChildren);
            }

            SaveObjects(objectControllers);
            _newValue = newValue;
            _callback = callback;

            CommandsManager.AddCommand(this);
        }

        protected override void Execute()
        {
            var controllers = this.GetObjects();
            foreach (ObjectController objectController in controllers)
            {
                objectController.LockChildren = _newValue;
            }

            _callback?.Invoke(controllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }

        protected override void Undo()
        {
            // Filtering by recorded Id keeps the lookup below from failing on a controller that
            // has no recorded value.
            List<ObjectController> controllers = GetObjects().Where(x => _oldValues.ContainsKey(x.Id)).ToList();
            foreach (ObjectController objectController in controllers)
            {
                objectController.LockChildren = _oldValues[objectController.Id];
            }

            _callback?.Invoke(controllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
