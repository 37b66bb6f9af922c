/*
 * Spawns objects from spawn descriptions as an undoable command. The constructors collect the
 * descriptions and hand the command to CommandsManager. Execute spawns each one through Spawner
 * and passes it to SaveObject, while Undo deletes the objects returned by GetObjects and runs the
 * optional callback. Both directions mark the project as changed and raise the scene-change
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvavo.Data;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// Команда спавна объектов.
    /// </summary>
    public class SpawnCommand : Command
    {
        private readonly List<SpawnInitParams> _spawnInitParams = new List<SpawnInitParams>();
        private Action UndoExecuted;

        /// <summary>
        /// Спавнит объекты по заданным параметрам
        /// </summary>
        public SpawnCommand(List<SpawnInitParams> spawnInitParams, Action undoExecuted = null)
        {
            // Entries are copied into this command's own list, so later adds or removes on the
            // caller's list do not change what is spawned.
            foreach (var spawnInitParam in spawnInitParams)
            {
                _spawnInitParams.Add(spawnInitParam);
            }
            
            CommandsManager.AddCommand(this);
            UndoExecuted = undoExecuted;
        }

        public SpawnCommand(SpawnInitParams spawnInitParams, Action undoExecuted = null)
        {
            _spawnInitParams.Add(spawnInitParams);
            CommandsManager.AddCommand(this);
            UndoExecuted = undoExecuted;
        }

        /// <summary>
        /// Спавнит объекты 
        /// </summary>
        protected override void Execute()
        {
            // When the inherited SpawnInitParams member is non-null, its values are spawned
            // instead of the list from the constructor.
            if (SpawnInitParams != null)
            {
                SpawnObjects(SpawnInitParams.Values.ToList());
            }
            else
            {
                SpawnObjects(_spawnInitParams);
            }
        }

        private void SpawnObjects(List<SpawnInitParams> spawnInitParams)
        {
            foreach (var item in spawnInitParams)
            {
                Spawner.Instance.SpawnAsset(item);
                // Each item goes to SaveObject right after it is spawned. Undo later reads the
                // objects back through GetObjects.
                SaveObject(item);
            }
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }

        /// <summary>
        /// Удаляет спавн объекта
        /// </summary>
        protected override void Undo()
        {
            List<ObjectController> controllers = GetObjects();
            SaveObjects(controllers);
            foreach (ObjectController objectController in controllers)
            {
                // The null-conditional call skips any entry that GetObjects returns as null.
                objectController?.Delete();
            }

            UndoExecuted?.Invoke();
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
