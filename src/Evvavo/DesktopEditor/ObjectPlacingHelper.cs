/*
 * Turns the mouse position into a world position for placing an object. A ray from the main camera
 * is cast against every layer except 2, and the hit point is pushed out by the object's collider
 * so the collider rests against the surface instead of sinking into it. On the collider path the
 * object is moved for the calculation and put back before returning.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public static class ObjectPlacingHelper
    {
        private const float RayLength = 50f;

        private static Camera _mainCam;

        /// <summary>
        /// Camera.main is looked up lazily and cached. If the cached camera is null or destroyed,
        /// it is looked up again, and the setter replaces the cache.
        /// </summary>
        public static Camera MainCam
        {
            get
            {
                if (_mainCam == null)
                {
                    _mainCam = Camera.main;
                }

                return _mainCam;
            }

            set { _mainCam = value; }
        }

        public static Vector3 GetCoordsForGameObject(GameObject go)
            {
                Vector3 point = default;
                Ray ray = GetMouseRay();
                Transform goTransform = go.transform;
                Vector3 originalPosition = goTransform.position;
                
                // Moved RayLength (50) units along the ray. On the path where there is a hit but
                // no collider, the object is not moved back before returning.
                goTransform.position = ray.origin + ray.direction * RayLength;
                Collider goCollider = go.GetComponent<Collider>();
                
                // If nothing is hit, the result is the spot along the ray, so the object stays
                // there.
                if (!Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, ~(1 << 2)))
                {
                    return goTransform.position;
                }
                
                if (!goCollider)
                {
                    return hit.point;
                }
                
                Bounds goBounds = goCollider.bounds;
                // The largest extent of the bounds; a 1 x 2 x 0.5 collider gives a step of 2.
                float step = Mathf.Max (goBounds.size.x,goBounds.size.y, goBounds.size.z);
                
                // The object is moved clear of the surface along the normal, so ClosestPoint gives
                // the collider's point nearest the hit. Take a floor hit at (0,0,0) with normal up
                // and a centered unit cube. The center moves to (0,1,0), the closest point is
                // (0,0.5,0), the offset is (0,-0.5,0), and the result is (0,0.5,0).
                goTransform.position = hit.point + hit.normal * step;
                Vector3 closestPoint = goCollider.ClosestPoint(hit.point);
                point = hit.point -  (closestPoint - goCollider.bounds.center);
                goTransform.position = originalPosition;
                
                return point;
            }

            private static Ray GetMouseRay()
            {
                Ray ray = default;
                
                // Without a camera, the default Ray with zero origin and direction is returned.
                if (!MainCam)
                {
                    return ray;
                }

                Vector3 mousePosition = Input.mousePosition;
                ray = MainCam.ScreenPointToRay(mousePosition);

                return ray;
            }
        }
}
