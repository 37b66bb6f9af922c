/*
 * Checks what changing ProjectData.PlatformMode sets up. For VR play it builds an input adapter
 * with an emulated rig, for spectator it builds a desktop pointer and camera, and setting the mode
 * back drops the adapter. A third test checks that with Alt held, a pointer leaving the editor
 * camera's view writes a host message to Player.Out. The constructor clears game state and starts
 * in desktop edit mode. Dispose restores the mode, the output writer and the player, so a test
 * that fails midway passes on no adapter or captured output.
 */
using System;
using System.IO;
using System.Threading;
using DesktopEditor.Scripts.Utility;
using Evvavo;
using Evvavo.DesktopEditor;
using Evvavo.DesktopInput;
using Evvavo.PlatformAdapter;
using Evvavo.XR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Services : IDisposable
    {
        public Services()
        {
            GameStateData.ClearAllData();
            Player.Reset();
            ProjectData.PlatformMode = PlatformMode.DesktopEditor;
            ProjectData.GameMode = GameMode.Edit;
        }

        public void Dispose()
        {
            ProjectData.PlatformMode = PlatformMode.DesktopEditor;
            Player.Out = Console.Out;
            Player.Reset();
        }

        private static void FramesUntil(Func<bool> done)
        {
            // Up to 300 frames with a 10 ms sleep each, about 3 s plus frame time; the assert
            // after the loop fails the test if the condition never held.
            for (int i = 0; i < 300 && !done(); i++)
            {
                Player.Frame();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        [Fact]
        public void VrModeMakesAnEmulatedRigThatTheSmoothCameraFollows()
        {
            var smooth = new GameObject("SmoothCamera");
            smooth.AddComponent<Camera>();
            smooth.AddComponent<SmoothCamera>();
            bool cantInitialize = false;
            // The loader must report that XR could not start, and a rig must still be built.
            AdapterLoader.Instance.EvvavoXRCantInitialize += () => cantInitialize = true;

            ProjectData.PlatformMode = PlatformMode.VrPlay;
            FramesUntil(() => InputAdapter.Instance != null);
            Assert.True(cantInitialize);
            GameObject rig = InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject;
            var moveTypes = rig.GetComponent<EvvavoXRPlayerMoveTypeHandler>();
            Assert.Equal(new[] { "MOVETYPE_TELEPORT", "MOVETYPE_LOCOMOTION" }, moveTypes.GetMoveTypes());
            // The current move type must be the fallback one.
            Assert.Equal(moveTypes.FallbackMoveType.LocalizationNameKey, moveTypes.MoveTypeName);

            rig.transform.position = new Vector3(3, 0, 0);
            // One frame later the smooth camera stands at the rig's position raised by 1.6 in y.
            Player.Frame();
            Assert.Equal(new Vector3(3, 1.6f, 0), smooth.transform.position);
            Assert.Same(CameraManager.VrCamera, CameraManager.CurrentCamera);

            // Setting desktop mode back removes the adapter at once, without running a frame.
            ProjectData.PlatformMode = PlatformMode.DesktopEditor;
            Assert.Null(InputAdapter.Instance);
        }

        [Fact]
        public void SpectatorGetsTheDesktopPointerAndCamera()
        {
            // The loader is created before the mode is set; the spectator adapter then exists at
            // once, with no frame run.
            _ = AdapterLoader.Instance;
            ProjectData.PlatformMode = PlatformMode.Spectator;

            Assert.IsType<SpectatorAdapter>(InputAdapter.Instance);
            PointerController pointers = InputAdapter.Instance.PointerController;
            Assert.IsType<DesktopPointerController.DesktopPointerManager>(pointers.RightManager);
            // One desktop manager serves both hands.
            Assert.Same(pointers.RightManager, pointers.LeftManager);
            GameObject rig = InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject;
            Assert.NotNull(rig.GetComponent<DesktopPointerControllerComponent>());
            // The current camera is a child of the rig.
            Assert.Same(rig, CameraManager.CurrentCamera.transform.parent.gameObject);
        }

        [Fact]
        public void AltWithThePointerLeavingTheViewTellsTheHost()
        {
            var camera = new GameObject("EditorCamera").AddComponent<Camera>();
            CameraManager.DesktopEditorCamera = camera;
            new GameObject("Notifier").AddComponent<AltPressedNotifier>();
            var output = new StringWriter();
            Player.Out = output;

            // Leaving the view without Alt sends nothing; with LeftAlt held, a move from inside
            // the view to x -10 writes the offscreen_focus message.
            Player.Execute("mouse -10 500");
            Assert.DoesNotContain("[host]", output.ToString());
            Player.Execute("mouse 500 500");
            Player.Execute("hold LeftAlt");
            Player.Execute("mouse -10 500");
            Assert.Contains("[host] {\"Data\":\"offscreen_focus\"}", output.ToString());
        }
    }
}
