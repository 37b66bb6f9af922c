/*
 * Deletes a set of scene objects as an undoable command. The constructor records the controllers
 * and a spawn description of each one. Execute deletes the objects, and Undo respawns them from
 * those descriptions and then runs the optional callback. Both directions mark the project as
 * changed and raise the scene-change notification.
 */
using System;
using System.Collections.Generic;
using Evvavo.Data;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// Команда удаления объектов.
    /// </summary>
    public class DeleteCommand : Command
    {
        /// <summary>
        /// Filled once in the constructor, while the objects still exist, so that Undo can rebuild
        /// them after they are gone.
        /// </summary>
        private List<SpawnInitParams> _spawnInitParams = new List<SpawnInitParams>();
        private Action UndoExecuted;

        public DeleteCommand(List<ObjectController> controllers, Action undoExecuted = null)
        {
            SaveObjects(controllers);

            foreach (var objectController in controllers)
            {
                _spawnInitParams.Add(objectController.GetSpawnInitParams());
            }
            
            CommandsManager.AddCommand(this);
            UndoExecuted = undoExecuted;
        }

        protected override void Execute()
        {
            var controllers = this.GetObjects();
            foreach (ObjectController controller in controllers)
            {
                // The null-conditional call skips any entry that GetObjects returns as null.
                controller?.Delete();
            }
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }

        protected override void Undo()
        {
            foreach (var spawnParam in _spawnInitParams)
            {
                Spawner.Instance.SpawnAsset(spawnParam);
            }

            UndoExecuted?.Invoke();
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
