/*
 * Checks overlays that sit over the editor: the unsaved-changes popup and its queue, the escape
 * menu and its settings in the desktop player, the VR settings and headset warning, the starter
 * logo and small widgets. JobPopupsServerChanges makes changes on the server with Server.Command,
 * waits for the popup that each change opens and answers it. JobLoading does not derive from
 * EditorSession; it resets the player and starts the editor scene itself, so it can read the
 * loading screen from the first frame.
 */
using System.IO;
using System.Linq;
using Evvavo;
using Evvavo.DesktopEditor.Commands;
using Evvavo.DesktopPlayer;
using Evvavo.PlatformAdapter;
using Evvavo.Start;
using Evvavo.XR;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 22, 23, 27, 28 and 30: popups, the escape menu and its settings, VR settings, the starter edition, small widgets.</summary>
    public class JobsOverlays : EditorSession
    {
        /// <summary>
        /// The loop ends at the first frame with objects in the scene or after 120 frames, and it
        /// does not fail if none appear.
        /// </summary>
        public JobsOverlays(ServerFixture server) : base(server)
        {
            // The mode switches below must come after the project's load has set edit mode.
            for (int i = 0; i < 120 && GameStateData.GetObjectsInScene().Count == 0; i++) UnityEngine.Player.Frame();
        }

        private const string ModePopup = "/PopupCanvas/DesktopPopupThreeButtons(Clone)/Window/";

        [Fact]
        public void LeavingEditModeWithChangesAsksQueuesTheNextPopupAndResetSwitchesWithoutSaving()
        {
            // The object count is taken before everything is deleted, so it can be compared with
            // the scene after a reset.
            int objects = GameStateData.GetObjectsInScene().Count;
            Act("key LeftControl A", "key Delete", "click Play", "frame");
            Assert.Contains("\"There are unsaved changes. Save them before switching mode?\"", Dump());
            // A quit request while the mode popup is open does not show its own popup; it waits in
            // the queue behind the current one.
            Act("quit");
            string dump = Dump();
            Assert.DoesNotContain("Save them before quitting?", dump);
            Assert.Contains("Second  [button]\n        Text  \"Reset\"", dump);
            // Cancel keeps edit mode, and the queued quit popup comes up next.
            Act("click " + ModePopup + "Cancel", "frame");
            Assert.Equal(GameMode.Edit, ProjectData.GameMode);
            Assert.Contains("\"There are unsaved changes. Save them before quitting?\"", Dump());
            // Answering Reset to the mode popup switches to play mode without saving, so the scene
            // and the server's copy keep the original object count and the editor does not quit.
            Act("click " + ModePopup + "Cancel", "click Play", "frame", "click " + ModePopup + "Second", "frame 10");
            Assert.False(UnityEngine.Player.HasQuit);
            Assert.Equal(GameMode.Play, ProjectData.GameMode);
            Assert.Equal(objects, GameStateData.GetObjectsInScene().Count);
            Assert.Equal(objects, Server.Get("/projects/1")["Scenes"][0]["SceneObjects"].Count());
        }

        [Fact]
        public void EscapeMenuSwitchesToTheDesktopPlayerAndBackAndItsFieldOfViewReachesTheCamera()
        {
            // Escape in the desktop player opens the menu, with the loading overlay hidden.
            Act("click Play", "key Escape", "wait 0.5");
            Assert.Contains("ModeLoadingOverlay  [hidden]", Dump());
            Assert.Contains("\"Back to the editor\"", Dump());
            Assert.Contains("VrMode  [button]", Dump());
            // The field of view slider must reach both the player controller and the camera.
            Act("click MenuContainer/Settings", "wait 0.5", "slide FieldOfView/Slider 90");
            Assert.Equal(90f, DesktopPlayerController.Instance.FieldOfView);
            Assert.Contains("[camera fov 90]", Dump());
            // Going back to the editor shows the loading overlay, and ten frames later it is
            // hidden, edit mode is back and no input adapter is left.
            Act("click MenuContainer/DesktopEditor");
            Assert.Contains("ModeLoadingOverlay\n", Dump().Replace("\r", ""));
            Act("frame 10");
            Assert.Contains("ModeLoadingOverlay  [hidden]", Dump());
            Assert.True(ProjectData.IsDesktopEditor);
            Assert.Null(InputAdapter.Instance);
            Assert.DoesNotContain("\"Back to the editor\"", Dump());
            // A mode switch hides the menu while its settings open; shown again, it is centred.
            Act("click Play", "key Escape", "click MenuContainer/Settings", "click MenuContainer/VR", "key Escape", "wait 0.5");
            Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<Evvavo.Desktop.DesktopEscapeMenu>().MenuContainer.anchoredPosition.x);
        }

        [Fact]
        public void VrSettingsReachTheRigAndTheHeadsetWarningShowsAfterItsDelay()
        {
            Act("click VR");
            // The headset warning must not show within three frames of starting VR, only after its
            // delay.
            Assert.Contains("Label  \"Starting VR...\"", Dump());
            Act("frame 3");
            Assert.DoesNotContain("No VR headset found", Dump());
            // Picking option 1 for the move type and option 3 for the vignette is expected to give
            // locomotion and the strong vignette on the rig.
            Act("key Escape", "wait 0.5", "click MenuContainer/Settings", "wait 0.5", "choose MoveType/Dropdown 1");
            GameObject rig = InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject;
            Assert.Equal("MOVETYPE_LOCOMOTION", rig.GetComponent<EvvavoXRPlayerMoveTypeHandler>().MoveTypeName);
            Act("choose Vignette/Dropdown 3", "wait 3");
            Assert.Equal(VignetteType.Strong, rig.GetComponent<EvvavoXRPlayerMoveTypeLocomotion>().VignetteType);
            Act("toggle SmoothCamera/Toggle true");
            Assert.DoesNotContain("[camera fov 0]", Dump());
            Assert.Contains("\"No VR headset found. Start OpenXR,", Dump());
            // After the menu closes, the click on the warning is expected to launch OpenXR, which
            // the output shows.
            Act("key Escape", "wait 0.5", "click 300 280");
            Assert.Contains("[openxr] launch", Output);
            Act("mouse 960 900");
            Assert.Contains("cursor: Default", Dump());
        }

        [Fact]
        public void StarterLogoShowsInDesktopModeOnlyUnderTheRefusedLicence()
        {
            // Under the refused licence the starter logo shows in desktop mode and is gone once VR
            // starts.
            Assert.Contains("StarterEditionLogo", Dump());
            Assert.True(LicenseInfo.IsDemo);
            Act("click VR", "frame 3");
            Assert.DoesNotContain("StarterEditionLogo", Dump());
        }

        [Fact]
        public void LanguageRadioGroupKeepsOneChoiceAndExitButtonSwitchesItsStates()
        {
            // Choosing Russian changes the settings texts and turns English off.
            Act("click Play", "key Escape", "wait 0.5", "click MenuContainer/Settings", "wait 0.5", "click Language/ru");
            string dump = Dump();
            Assert.Contains("\"Угол обзора\"", dump);
            Assert.Contains("en  [off]", dump);
            // Clicking the chosen button again keeps it on, so one choice is always made.
            Act("click Language/ru");
            Assert.Contains("ru  [on]", Dump());
            // Hovering Exit must switch its state to Highlighted and leave no Normal state.
            Act("hover MenuContainer/Exit");
            dump = Dump();
            Assert.Contains("Highlighted", dump);
            Assert.DoesNotContain("Normal", dump);
        }

    }

    /// <summary>Job 22's popups for changes made on the server, with a server of their own.</summary>
    public class JobPopupsServerChanges : EditorSession
    {
        public JobPopupsServerChanges(ServerFixture server) : base(server) { }

        private const string Popup = "/PopupCanvas/DesktopPopupTwoButtons(Clone)/Window/";

        /// <summary>The scene's objects change on the server and the editor reloads them from the popup.</summary>
        private void ChangeObjectsAndReload(string name)
        {
            // The server renames object 6 to the name given; after 1.5 s the popup must be up, and
            // Cancel reloads the scene's objects.
            Server.Command("change objects 6 " + name);
            Act("wait 1.5");
            Assert.Contains("\"Objects of the scene changed on the server.\"", Dump());
            Act("click " + Popup + "Cancel", "wait 1");
        }

        [Fact]
        public void SceneObjectsChangedOnTheServerAreReloaded()
        {
            ChangeObjectsAndReload("Painting");
            Assert.Equal("Painting", Object(6).Name);
        }

        [Fact]
        public void MobileSupportChangedReloadsTheScene()
        {
            Server.Command("change mobile");
            Act("wait 1.5");
            Assert.Contains("\"Mobile support of the project changed. The scene will reload.\"", Dump());
            Act("click " + Popup + "Cancel", "wait 1");
            // After the reload, the project's mobile flag must match the one the server now holds.
            Assert.Equal((bool)Server.Get("/projects/1")["MobileReady"], ProjectData.ProjectStructure.MobileReady);
            Assert.Contains("Status  \"Library objects: 5\"", Dump());

            // Changed back: the sessions of the classes after this one keep this project until theirs has loaded.
            Server.Command("change mobile");
            Act("wait 1.5", "click " + Popup + "Cancel", "wait 1");
        }

        [Fact]
        public void SceneRestoredFromABackupRestartsTheProject()
        {
            int objects = GameStateData.GetObjectsInScene().Count;
            // Everything is deleted and saved, so only the backup restore can bring the original
            // object count back.
            Act("key LeftControl A", "key Delete", "key LeftControl S", "wait 1");
            Server.Command("restore scene");
            Act("wait 1.5");
            Assert.Contains("\"The scene was restored from a backup. The project will restart.\"", Dump());
            Act("click " + Popup + "Cancel", "wait 1");
            Assert.Equal(objects, GameStateData.GetObjectsInScene().Count);
        }

        [Fact]
        public void ChangedConfigurationIsAppliedByARestart()
        {
            // The change is toggled back in the finally block even if an assert fails.
            Server.Command("change config");
            try
            {
                Act("wait 1.5");
                Assert.Contains("\"The group has unsaved changes.\"", Dump());
                Act("click " + Popup + "Cancel", "wait 1");
                Assert.True(ProjectData.ProjectStructure.ProjectConfigurations[0].DisablePlatformModeSwitching);
            }
            finally
            {
                Server.Command("change config");
            }
        }

        [Fact]
        public void ChangedBehavioursOfTheProjectsObjectsAskOnceForASave()
        {
            // With 99 no save message follows the reload; with 4 it shows once, and the next
            // reload asks nothing.
            Server.Command("change behaviours 99");
            ChangeObjectsAndReload("Photo");
            Assert.DoesNotContain("updated objects", Dump());
            Server.Command("change behaviours 4");
            ChangeObjectsAndReload("Poster");
            Assert.Contains("\"The scene was saved with the updated objects.\"", Dump());
            Act("click " + Popup + "Cancel", "wait 1");
            ChangeObjectsAndReload("Print");
            Assert.DoesNotContain("updated objects", Dump());
        }
    }

    /// <summary>Jobs 1 and 24: the editor opens with the loading screen, then shows the scene in edit mode.</summary>
    public class JobLoading : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Resets the player, scene data and command history and captures output, so the editor
        /// starts afresh in each test.
        /// </summary>
        public JobLoading(ServerFixture server)
        {
            UnityEngine.Player.Reset();
            GameStateData.ClearAllData();
            CommandsManager.Clear();
            UnityEngine.Player.Out = new StringWriter();
        }

        [Fact]
        public void LoadingScreenShowsProgressThenHidesOnceTheSceneIsSpawned()
        {
            // The first frame after start shows 0 % and no scene objects yet.
            UnityEngine.Player.Start(EditorScene.Name, EditorScene.Build);
            UnityEngine.Player.Frame();
            var dump = new StringWriter();
            UnityEngine.Player.Dump(dump);
            Assert.Contains("ProgressLabel  \"0%\"", dump.ToString());
            Assert.DoesNotContain("Table", dump.ToString());
            // Up to 60 frames are run until the objects have loaded, then two more so the loading
            // screen can hide.
            for (int i = 0; i < 60 && !ProjectData.ObjectsAreLoaded; i++) UnityEngine.Player.Frame();
            UnityEngine.Player.Frames(2);
            dump = new StringWriter();
            UnityEngine.Player.Dump(dump);
            Assert.DoesNotContain("LoadingScreen", dump.ToString());
            Assert.Contains("Table", dump.ToString());
            Assert.True(Evvavo.DesktopEditor.EditorController.IsEditor);
            Assert.Contains("    LeftSidebar", dump.ToString());
            Assert.Contains("Type  \"Object: \"", dump.ToString());
        }
    }
}
