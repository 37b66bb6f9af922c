/*
 * Changes the editor selection as an undoable command and stores Ids for both the new and the
 * previous selection. Execute selects the target set and Undo reselects the previous set. Each one
 * resolves the Ids to controllers at that moment and drops any that are not found. The resolved
 * list goes to ProjectData first, then to the optional callback, then each controller gets
 * OnEditorSelect. An empty Id list sends a null selection and a null callback argument instead.
 */
using System;
using System.Collections.Generic;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// Команда выделения объекта.
    /// </summary>
    public class SelectObjectCommand : Command
    {
        private readonly Action<SelectObjectsEventArgs> _changeObjectCallback;
        /// <summary>
        /// Ids are stored rather than references, so each replay looks the objects up again and
        /// skips any no longer in the scene.
        /// </summary>
        private readonly List<int> _targetId = new List<int>();
        private readonly List<int> _previousId = new List<int>();

        /// <summary>
        /// A null list is treated as empty. With addToCommands false, the command is built without
        /// being handed to CommandsManager.
        /// </summary>
        public SelectObjectCommand(List<ObjectController> previousObject, List<ObjectController> targetObjects,
            Action<SelectObjectsEventArgs> changeObjectCallback = null, bool addToCommands = true)
        {
            _targetId.Clear();
            _previousId.Clear();

            if (targetObjects != null)
            {
                foreach (var targetObj in targetObjects)
                {
                    _targetId.Add(targetObj.Id);
                }
            }

            if (previousObject != null)
            {
                foreach (var prevObj in previousObject)
                {
                    _previousId.Add(prevObj.Id);
                }
            }

            _changeObjectCallback = changeObjectCallback;
            if (addToCommands)
            {
                CommandsManager.AddCommand(this);
            }
        }

        protected override void Execute()
        {
            if (_targetId.Count > 0)
            {
                // If Ids were recorded but none of them resolve, this list stays empty, and an
                // empty list, not null, is passed on.
                var objectControllers = new List<ObjectController>();
                foreach (var targetId in _targetId)
                {
                    var obj = GameStateData.GetObjectControllerInSceneById(targetId);
                    if (obj != null)
                    {
                        objectControllers.Add(obj);
                    }
                }

                ProjectData.OnSelectObjects(objectControllers);
                _changeObjectCallback?.Invoke(new SelectObjectsEventArgs()
                {
                    ObjectControllers = objectControllers
                });
                foreach (var objectController in objectControllers)
                {
                    objectController.OnEditorSelect();
                }
            }
            else
            {
                // The cast selects the OnSelectObjects overload that takes a list, and passes null
                // for no selection.
                ProjectData.OnSelectObjects((List<ObjectController>) null);
                _changeObjectCallback?.Invoke(null);
            }
        }

        protected override void Undo()
        {
            // Mirrors Execute using the previous Ids, so undoing restores the earlier selection,
            // or no selection if it was empty.
            if (_previousId.Count > 0)
            {
                var objectControllers = new List<ObjectController>();
                foreach (var previousId in _previousId)
                {
                    var obj = GameStateData.GetObjectControllerInSceneById(previousId);
                    if (obj != null)
                    {
                        objectControllers.Add(obj);
                    }
                }

                ProjectData.OnSelectObjects(objectControllers);
                _changeObjectCallback?.Invoke(new SelectObjectsEventArgs()
                {
                    ObjectControllers = objectControllers
                });
                foreach (var objectController in objectControllers)
                {
                    objectController.OnEditorSelect();
                }
            }
            else
            {
                ProjectData.OnSelectObjects((List<ObjectController>) null);
                _changeObjectCallback?.Invoke(null);
            }
        }
    }
}
