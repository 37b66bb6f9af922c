/*
 * ServerFixture starts the test server process with mono, points Settings.ApiHost and WebHost at
 * it, and waits until it answers. Tests then reach it over HTTP through Get and by writing to its
 * standard input through Command. The Web tests check the editor's request handling against it: a
 * refused save, resource pages asked for before a reload, and the licence request. Each Web test
 * clears game state and sets project and scene 1, and RunUntil runs frames because the server's
 * answers arrive on later frames.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Evvavo;
using Evvavo.WWW;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built server replacement under Mono while a test class needs it, on a free port of this machine that the
    /// editor's settings are pointed at, so that test runs side by side don't meet.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Owned for the life of the fixture; Dispose stops it.
        /// </summary>
        private readonly Process _server;

        public ServerFixture()
        {
            string here = Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location);
            string exe = Path.GetFullPath(Path.Combine(here, "../../../stubs/Server/bin/Debug/EvvavoServer.exe"));
            // Port 0 lets the system choose a free loopback port, which is read and then released
            // by stopping the listener so the server can bind it.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Keeps the current API host's scheme and host and swaps in the chosen port; the
            // trailing slash is trimmed so paths such as "/objects" append cleanly.
            Settings.Instance.ApiHost = Settings.Instance.WebHost = new UriBuilder(Settings.Instance.ApiHost) { Port = ((IPEndPoint)listener.LocalEndpoint).Port }.Uri.ToString().TrimEnd('/');
            listener.Stop();
            string settings = Path.GetTempFileName();
            // The server receives the same ApiHost through a temporary JSON file named as its
            // second argument.
            File.WriteAllText(settings, new JObject { ["ApiHost"] = Settings.Instance.ApiHost }.ToString());
            _server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{settings}\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // The empty handler with BeginOutputReadLine keeps draining standard output, so the
            // server never stalls on a full pipe.
            _server.OutputDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            // Probes /objects/count every 50 ms. If the process has exited, the fixture throws. A
            // WebException is swallowed only during the first 10 s; after that it propagates and
            // the fixture fails.
            for (var clock = Stopwatch.StartNew(); ; Thread.Sleep(50))
            {
                if (_server.HasExited) throw new InvalidOperationException("the server replacement did not start (port in use?)");
                try { Get("/objects/count"); return; }
                catch (WebException) when (clock.ElapsedMilliseconds < 10000) { }
            }
        }

        public JToken Get(string path)
        {
            using (var client = new WebClient()) return JToken.Parse(client.DownloadString(Settings.Instance.ApiHost + path));
        }

        /// <summary>Types a line on the server's standard input.</summary>
        public void Command(string line)
        {
            _server.StandardInput.WriteLine(line);
            // Flush sends the line now instead of leaving it in the writer's buffer.
            _server.StandardInput.Flush();
        }

        public void Dispose()
        {
            Command("quit");
            // The server gets 5 s to exit after "quit" before it is killed.
            if (!_server.WaitForExit(5000)) _server.Kill();
        }
    }

    public class Web : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public Web(ServerFixture server)
        {
            _server = server;
            GameStateData.ClearAllData();
            Player.Reset();
            ProjectData.ProjectId = 1;
            ProjectData.SceneId = 1;
        }

        /// <summary>Runs frames until the condition holds (answers of the server come at the next frames).</summary>
        private static void RunUntil(Func<bool> done)
        {
            // Up to 5 s of frames with 1 ms sleeps; the final assert fails the test if the
            // condition never held.
            for (var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 5000; Thread.Sleep(1)) Player.Frame();
            Assert.True(done());
        }

        [Fact]
        public void RefusedSaveIsReportedAsWrongResponse()
        {
            // Scene 99 does not exist on the server, so the save comes back 404 through
            // OnWrongResponce and OnSave never fires.
            ProjectData.SceneId = 99;
            string error = null;
            bool saved = false;
            Action<string> onWrong = e => error = e;
            Action<bool> onSave = _ => saved = true;
            Helper.OnWrongResponce += onWrong;
            ProjectData.OnSave += onSave;
            try
            {
                Helper.SaveSceneObjects();
                RunUntil(() => error != null);
            }
            finally
            {
                Helper.OnWrongResponce -= onWrong;
                ProjectData.OnSave -= onSave;
                // Back to the scene the project has: a later class's mode change must find it.
                ProjectData.SceneId = 1;
            }
            Assert.Contains("404", error);
            Assert.False(saved);
        }

        [Fact]
        public void AResourcePageAskedBeforeAReloadIsDropped()
        {
            var requests = new Evvavo.DesktopEditor.ResourceRequestManager();
            requests.AddResourceRequest(new Evvavo.DesktopEditor.ResourceRequestManager.ResourceRequest { ResourceType = Evvavo.Data.ServerData.ResourceRequestType.Image });
            Player.Frame();
            // Many page requests are queued so that some are still in flight when the reload
            // comes.
            for (int i = 0; i < 31; i++) requests.UpdateLibrary("Wood");
            Assert.True(RequestManager.Instance.WorkingWithRequests);
            // After the reload and one frame the list is empty, so answers to pages asked for
            // before the reload were dropped.
            requests.ReloadLibrary();
            Player.Frame();
            Assert.Empty(requests.Resources);
        }

        [Fact]
        public void LicenceIsRefusedSoTheStarterEditionStays()
        {
            // The listener's licence request is in flight after the first frame and answered by
            // the second. The server refuses it, so the demo licence remains.
            new GameObject("Listener").AddComponent<ProjectDataListener>();
            Player.Frame();
            Assert.True(RequestManager.Instance.WorkingWithRequests);
            Player.Frame();

            Assert.False(RequestManager.Instance.WorkingWithRequests);
            Assert.True(LicenseInfo.IsDemo);
        }
    }
}
