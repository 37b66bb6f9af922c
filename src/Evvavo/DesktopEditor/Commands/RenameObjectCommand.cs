/*
 * Renames one object by Id, and on undo restores the name captured at construction. A null
 * controller or a blank new name leaves the command invalid and unregistered, and an invalid
 * Execute only calls the not-valid callback. The object is looked up by Id on each Execute and
 * Undo, so the command acts on whichever controller currently holds that Id.
 */
using System;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// Команда переименования объекта.
    /// </summary>
    public class RenameObjectCommand : Command
    {
        /// <summary>
        /// True only when a controller was given and the new name is not null, empty or whitespace.
        /// It gates both Execute and Undo.
        /// </summary>
        private readonly bool _isValid;
        private readonly int _objId;
        private readonly int _serverId;
        private readonly string _previousName;
        private readonly string _newName;
        private readonly Action<ObjectController> _callback;
        private readonly Action<ObjectController> _notValidCallback;

        public RenameObjectCommand(ObjectController objectController, string newName, Action<ObjectController> callback = null, Action<ObjectController> notValidCallback = null)
        {
            if (objectController == null)
            {
                // Leaves every field at its default and skips registration.
                return;
            }

            _notValidCallback = notValidCallback;
            _objId = objectController.Id;
            _serverId = objectController.IdServer;
            _previousName = objectController?.Name;
            _newName = newName;
            _callback = callback;

            if (string.IsNullOrWhiteSpace(newName))
            {
                // The fields are kept but the command is not registered. For example, a name made
                // only of spaces stops here.
                return;
            }
            
            _isValid = true;
            CommandsManager.AddCommand(this);
        }

        protected override void Execute()
        {
            var controller = GameStateData.GetObjectControllerInSceneById(_objId);
            // Uses the controller's implicit bool test. If the object is missing, Execute does
            // nothing and calls neither callback.
            if (!controller)
            {
                return;
            }
            
            if (!_isValid)
            {
                _notValidCallback?.Invoke(controller);
                return;
            }

            GameStateData.RenameObject(controller, _newName, false);

            _callback?.Invoke(controller);

            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }

        protected override void Undo()
        {
            if (!_isValid)
            {
                return;
            }

            var restoredController = GameStateData.GetObjectControllerInSceneById(_objId);
            if (!restoredController)
            {
                return;
            }

            if (restoredController != null)
            {
                GameStateData.RenameObject(restoredController, _previousName, true);
            }

            _callback?.Invoke(restoredController);
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
