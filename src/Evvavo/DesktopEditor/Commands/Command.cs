using System.Collections.Generic;
using System.Linq;
using Evvavo.Data;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>
    /// An undoable change. It keeps the ids of the objects it works on, not the objects, so that it
    /// finds them again after they were deleted and spawned back. Execute and Undo are protected;
    /// outside code runs them through ICommand (the global Execute extension below).
    /// </summary>
    public abstract class Command : ICommand
    {
        private List<int> _ids = new List<int>();

        /// <summary>The spawn parameters of the saved objects as they were when saved, by id.</summary>
        protected Dictionary<int, SpawnInitParams> SpawnInitParams;

        protected abstract void Execute();
        protected abstract void Undo();
        void ICommand.Execute() => Execute();
        void ICommand.Undo() => Undo();

        protected void SaveObjects(List<ObjectController> objects)
        {
            _ids = objects.Select(x => x.Id).Distinct().ToList();
            SpawnInitParams = objects.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First().GetSpawnInitParams());
        }

        protected void SaveObject(SpawnInitParams spawnInitParams)
        {
            if (!_ids.Contains(spawnInitParams.IdInstance))
            {
                _ids.Add(spawnInitParams.IdInstance);
            }
        }

        /// <summary>The saved objects now in the scene; lost ones are left out.</summary>
        protected List<ObjectController> GetObjects()
            => _ids.Select(GameStateData.GetObjectControllerInSceneById).Where(x => x != null).ToList();
    }
}

/// <summary>Lets any caller run a command, whose Execute is protected, through ICommand (global, so every caller sees it).</summary>
public static class CommandExtensions
{
    public static void Execute(this Evvavo.DesktopEditor.Commands.ICommand command) => command.Execute();
}
