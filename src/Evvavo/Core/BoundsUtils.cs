using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evvavo
{
    public static class BoundsUtils
    {
        /// <summary>
        /// The box around the renderers and/or colliders of the transforms and their children; with
        /// none of them, the box of the transforms' positions.
        /// </summary>
        public static Bounds GetBounds(IEnumerable<Transform> transforms, bool renderers, bool colliders)
        {
            Transform[] targets = transforms.Where(t => t).ToArray();
            IEnumerable<Bounds> boxes = targets.SelectMany(t =>
                (renderers ? t.GetComponentsInChildren<Renderer>().Select(r => r.bounds) : Enumerable.Empty<Bounds>())
                .Concat(colliders ? t.GetComponentsInChildren<Collider>().Select(c => c.bounds) : Enumerable.Empty<Bounds>()));
            if (!boxes.Any())
            {
                boxes = targets.Select(t => new Bounds(t.position, Vector3.zero));
            }

            Bounds result = boxes.FirstOrDefault();
            foreach (Bounds box in boxes.Skip(1))
            {
                result.Encapsulate(box);
            }

            return result;
        }
    }
}
