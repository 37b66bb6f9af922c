/*
 * Sets the EnableInLogicEditor flag of several objects to one value, and on undo restores each
 * object's own previous value. The constructor records the old flags by Id before handing the
 * command to CommandsManager. Execute and Undo both pass the affected controllers to the optional
 * callback and then raise the scene-change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// Команда изменения свойства объекта "Отображать в логике"
    /// </summary>
    public class EnableInLogicEditorCommand : Command
    {
        private readonly bool _newValue;
        private readonly Dictionary<int, bool> _oldValues;
        private readonly Action<List<ObjectController>> _callback;

        public EnableInLogicEditorCommand(List<ObjectController> objectControllers, bool newValue, Action<List<ObjectController>> callback = null)
        {
            _oldValues = new Dictionary<int, bool>();
            foreach (ObjectController o in objectControllers)
            {
                // Dictionary.Add throws if two controllers share an Id, so the input list must
                // hold distinct objects.
                _oldValues.Add(o.Id, o.EnableInLogicEditor);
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
                objectController.EnableInLogicEditor = _newValue;
            }

            _callback?.Invoke(controllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }

        protected override void Undo()
        {
            // Only controllers whose Id was recorded are restored, so the indexer below cannot
            // throw for an unknown key.
            List<ObjectController> controllers = GetObjects().Where(x => _oldValues.ContainsKey(x.Id)).ToList();
            foreach (ObjectController objectController in controllers)
            {
                objectController.EnableInLogicEditor = _oldValues[objectController.Id];
            }

            _callback?.Invoke(controllers);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
