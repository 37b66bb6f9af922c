/*
 * Sets the active state of several objects through SetActive, and on undo puts back each object's
 * own earlier ActiveSelf value. The old states are recorded by Id in the constructor. Execute and
 * Undo each hand the affected controllers to the optional callback and raise the scene-change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// Команда изменения ActiveSelf для объекта.
    /// </summary>
    public class SetObjectActivityCommand : Command
    {
        private readonly bool _newValue;
        private readonly Dictionary<int, bool> _oldValues;
        private readonly Action<List<ObjectController>> _callback;

        public SetObjectActivityCommand(List<ObjectController> objectControllers, bool newValue, Action<List<ObjectController>> callback = null)
        {
            _oldValues = new Dictionary<int, bool>();
            foreach (ObjectController o in objectControllers)
            {
                // Duplicate Ids in the input throw here, because Add rejects repeated keys.
                _oldValues.Add(o.Id, o.ActiveSelf);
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
                objectController.SetActive(_newValue);
            }

            _callback?.Invoke(controllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }

        protected override void Undo()
        {

            // Restricting the list to recorded Ids keeps the lookup below from throwing for a
            // controller that has no recorded state.
            List<ObjectController> controllers = GetObjects().Where(x => _oldValues.ContainsKey(x.Id)).ToList();
            foreach (ObjectController objectController in controllers)
            {
                objectController.SetActive(_oldValues[objectController.Id]);
            }

            _callback?.Invoke(controllers);
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
