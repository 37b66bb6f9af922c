using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvavo
{
    /// <summary>Deleting scene objects together with their children.</summary>
    public static class ObjectControllerUtils
    {
        /// <summary>Asked to carry out a deletion (the editor makes it an undoable command); true when it did.</summary>
        public static event Func<List<ObjectController>, bool> ObjectsDeleteRequest;
        public static event Action<List<ObjectController>> ObjectsDeleted;
        /// <summary>Raised instead of deleting when the scene's logic uses one of the objects.</summary>
        public static event Action<List<ObjectController>> ObjectsCantBeDeleted;
        /// <summary>Raised when selected objects are deleted.</summary>
        public static event Action DeselectEventHandler;

        public static void DeleteObjects(List<ObjectController> objects)
        {
            List<ObjectController> all = WithChildren(objects);
            if (all.Any(x => GameStateData.ObjectsUsedInLogic.Contains(x.Id)))
            {
                ObjectsCantBeDeleted?.Invoke(objects);
                return;
            }

            Delete(all);
        }

        public static void ForceDeleteObjectsWithChildren(List<ObjectController> objects) => Delete(WithChildren(objects));

        /// <summary>The objects and their descendants, each once, parents before children.</summary>
        private static List<ObjectController> WithChildren(List<ObjectController> objects)
            => objects.Where(x => x).SelectMany(x => new[] { x }.Concat(x.Descendants)).Distinct().ToList();

        private static void Delete(List<ObjectController> objects)
        {
            if (objects.Count == 0)
            {
                return;
            }
            if (ProjectData.Selection.Intersect(objects).Any())
            {
                DeselectEventHandler?.Invoke();
            }

            bool done = ObjectsDeleteRequest?.GetInvocationList().Cast<Func<List<ObjectController>, bool>>()
                .Aggregate(false, (handled, request) => request(objects) || handled) ?? false;
            if (!done)
            {
                foreach (ObjectController controller in objects)
                {
                    controller.Delete();
                }

                ProjectData.ObjectsAreChanged = true;
                ProjectData.OnSceneObjectsChanged();
            }

            ObjectsDeleted?.Invoke(objects);
        }
    }
}
