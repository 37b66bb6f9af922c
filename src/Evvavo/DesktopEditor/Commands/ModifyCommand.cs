/*
 * Records a set of objects with their local transforms before and after a change, keyed by object
 * id, and puts either set back when the history undoes or redoes the change.
 */
using System;
using System.Collections.Generic;
using Evvavo.Models.Data;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>An undoable change of objects' local transforms, from one state to another, by object id.</summary>
    public class ModifyCommand : Command
    {
        private readonly Dictionary<int, TransformDT> _previous;
        private readonly Dictionary<int, TransformDT> _next;
        private readonly Action _executed;
        private readonly Action _undone;

        /// <summary>
        /// The constructor never calls Execute, so making the command does not move the objects;
        /// Execute first runs on a redo.
        /// </summary>
        public ModifyCommand(List<ObjectController> objects, Dictionary<int, TransformDT> previous, Dictionary<int, TransformDT> next,
            Action executed = null, Action undone = null, bool addCommand = true)
        {
            SaveObjects(objects);
            _previous = previous;
            _next = next;
            _executed = executed;
            _undone = undone;

            if (addCommand)
            {
                CommandsManager.AddCommand(this);
            }
        }

        protected override void Execute()
        {
            Apply(_next);
            _executed?.Invoke();
        }

        protected override void Undo()
        {
            Apply(_previous);
            _undone?.Invoke();
        }

        /// <summary>
        /// Objects whose id has no entry in states are left as they are. After applying, the gizmos
        /// are refreshed and the project is marked changed and told its scene objects changed, once
        /// per call rather than once per object.
        /// </summary>
        private void Apply(Dictionary<int, TransformDT> states)
        {
            foreach (ObjectController controller in GetObjects())
            {
                if (states.TryGetValue(controller.Id, out TransformDT state))
                {
                    state.ApplyLocal(controller.GetAffectedTransform());
                }
            }

            EvvavoCommonMethods.OnUpdateGizmos();
            ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
        }
    }
}
