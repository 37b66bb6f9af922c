/*
 * Checks two scene helpers against small scenes built by hand: how far the magnifier zooms an
 * orthographic camera, and the point ObjectPlacingHelper picks for an object under the mouse. Each
 * test makes its own camera and sets the pointer through Player, which the constructor resets
 * first.
 */
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.Tools;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Scene3D
    {
        public Scene3D() => Player.Reset();

        private static Camera MainCamera(Vector3 position, Vector3 euler)
        {
            // The MainCamera tag is what Camera.main searches for, so code using Camera.main finds
            // this camera.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = position;
            go.transform.eulerAngles = euler;
            return go.AddComponent<Camera>();
        }

        [Fact]
        public void OrthographicZoomStopsAtTheNearPlanePlusItsOffset()
        {
            Camera camera = MainCamera(Vector3.zero, Vector3.zero);
            camera.orthographic = true;
            Player.Frame();
            // A zoom far past the limit shows the clamp: the size stops at 0.4 rather than
            // shrinking further.
            ScriptableObject.CreateInstance<MagnifierTool>().Execute(0f, 6000f, camera);
            Assert.Equal(0.4f, camera.orthographicSize, 3);
        }

        [Fact]
        public void PlacedObjectRestsOnTheSurfaceUnderTheMouse()
        {
            // The camera sits at (2, 10, 0) looking straight down, so a ray through the screen
            // centre meets the floor at x 2, z 0.
            MainCamera(new Vector3(2f, 10f, 0f), new Vector3(90f, 0f, 0f));
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
            var go = new GameObject("Placed");
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            Player.Execute($"mouse {Screen.width / 2} {Screen.height / 2}");
            // The floor's top is at y 0.5; the box's bottom is set on it, under the camera.
            Vector3 point = ObjectPlacingHelper.GetCoordsForGameObject(go);
            // The box is 2 high, so its centre sits half its height above the floor's top: 0.5 + 1
            // = 1.5.
            Assert.True(point == new Vector3(2f, 1.5f, 0f), point.ToString());
            // The helper only computes the point; the object itself stays where it was.
            Assert.True(go.transform.position == Vector3.zero);
        }

        [Fact]
        public void PlacedObjectOverEmptySpaceStaysAlongTheRay()
        {
            MainCamera(Vector3.zero, Vector3.zero);
            // On the layer that placing puts it on, so the ray passes the object itself.
            var go = new GameObject("Placed") { layer = 2 };
            go.AddComponent<BoxCollider>();
            Player.Execute($"mouse {Screen.width / 2} {Screen.height / 2}");
            Vector3 point = ObjectPlacingHelper.GetCoordsForGameObject(go);
            // With nothing in front of the camera along +z, the point lies far out on the ray,
            // more than 49 units away.
            Assert.True(point.z > 49f, point.ToString());
        }
    }
}
