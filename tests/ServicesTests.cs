using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DesktopEditor.Scripts.Utility;
using Evvavo;
using Evvavo.Data;
using Evvavo.DesktopEditor;
using Evvavo.DesktopInput;
using Evvavo.DesktopPlayer;
using Evvavo.Multiplayer;
using Evvavo.PlatformAdapter;
using Evvavo.XR;
using Unity.Netcode.Transports.UTP;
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
            ProjectData.IsMultiplayerSceneActive = false;
            Player.Out = Console.Out;
            Player.Reset();
        }

        private static string Dump()
        {
            var w = new StringWriter();
            Player.Dump(w);
            return w.ToString();
        }

        private static void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Player.Frame();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        private static EvvavoNetworkManager Manager(string name, ushort port, string nickname)
        {
            var go = new GameObject(name);
            var transport = go.AddComponent<UnityTransport>();
            transport.SetConnectionData(transport.ConnectionData.Address, port);
            var manager = go.AddComponent<EvvavoNetworkManager>();
            manager.NetworkConfig.NetworkTransport = transport;
            manager.Nickname = nickname;
            return manager;
        }

        [Fact]
        public void PlayerJoinsTheHostsLobbyIsStartedAndRemoved()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            EvvavoNetworkManager host = Manager("Host", port, "Anna"), client = Manager("Client", port, "Boris");
            var output = new StringWriter();
            Player.Out = output;
            bool disconnected = false;
            client.Disconnected += () => disconnected = true;

            Assert.True(host.StartHost());
            client.ConnectToHost(((UnityTransport)host.NetworkConfig.NetworkTransport).ConnectionData.Address);
            FramesUntil(() => client.ConnectedPlayers.Count == 2);
            Assert.Equal(new[] { "Anna", "Boris" }, host.ConnectedPlayers.Values.Select(p => p.Nickname));
            Assert.Equal(new[] { "Anna", "Boris" }, client.ConnectedPlayers.Values.Select(p => p.Nickname));

            client.StartProject();
            host.StartProject();
            FramesUntil(() => output.ToString().Split('\n').Count(l => l.StartsWith("Multiplayer session started with 2 players")) == 2);

            host.SendDisconnectMessage(1);
            FramesUntil(() => disconnected);
            Assert.Equal(new ulong[] { 0 }, host.ConnectedPlayers.Keys);
            Assert.Empty(client.ConnectedPlayers);
        }

        [Fact]
        public void VrModeMakesAnEmulatedRigThatTheSmoothCameraFollows()
        {
            var smooth = new GameObject("SmoothCamera");
            smooth.AddComponent<Camera>();
            smooth.AddComponent<SmoothCamera>();
            bool cantInitialize = false;
            AdapterLoader.Instance.EvvavoXRCantInitialize += () => cantInitialize = true;

            ProjectData.PlatformMode = PlatformMode.VrPlay;
            FramesUntil(() => InputAdapter.Instance != null);
            Assert.True(cantInitialize);
            GameObject rig = InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject;
            var moveTypes = rig.GetComponent<EvvavoXRPlayerMoveTypeHandler>();
            Assert.Equal(new[] { "MOVETYPE_TELEPORT", "MOVETYPE_LOCOMOTION" }, moveTypes.GetMoveTypes());
            Assert.Equal(moveTypes.FallbackMoveType.LocalizationNameKey, moveTypes.MoveTypeName);

            rig.transform.position = new Vector3(3, 0, 0);
            Player.Frame();
            Assert.Equal(new Vector3(3, 1.6f, 0), smooth.transform.position);
            Assert.Same(CameraManager.VrCamera, CameraManager.CurrentCamera);

            ProjectData.PlatformMode = PlatformMode.DesktopEditor;
            Assert.Null(InputAdapter.Instance);
        }

        [Fact]
        public void SpectatorGetsTheDesktopPointerAndCamera()
        {
            _ = AdapterLoader.Instance;
            ProjectData.PlatformMode = PlatformMode.Spectator;

            Assert.IsType<SpectatorAdapter>(InputAdapter.Instance);
            PointerController pointers = InputAdapter.Instance.PointerController;
            Assert.IsType<DesktopPointerController.DesktopPointerManager>(pointers.RightManager);
            Assert.Same(pointers.RightManager, pointers.LeftManager);
            GameObject rig = InputAdapter.Instance.PlayerController.Nodes.Rig.GameObject;
            Assert.NotNull(rig.GetComponent<DesktopPointerControllerComponent>());
            DesktopPlayerController.Instance.FieldOfView = 75;
            Assert.Equal(75, CameraManager.CurrentCamera.fieldOfView);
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

            Player.Execute("mouse -10 500");
            Assert.DoesNotContain("[host]", output.ToString());
            Player.Execute("mouse 500 500");
            Player.Execute("hold LeftAlt");
            Player.Execute("mouse -10 500");
            Assert.Contains("[host] {\"Data\":\"offscreen_focus\"}", output.ToString());
        }
    }
}
