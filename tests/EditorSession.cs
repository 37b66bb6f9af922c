using System.IO;
using Evvavo;
using Evvavo.DesktopEditor.Commands;
using Evvavo.Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The editor as the start opens it: the server replacement's project in edit mode, driven by typed host actions.
    /// A test class of a job takes the server fixture and makes one session per test.
    /// </summary>
    public class EditorSession : IClassFixture<ServerFixture>, System.IDisposable
    {
        protected readonly ServerFixture Server;
        private readonly StringWriter _output = new StringWriter();

        public EditorSession(ServerFixture server)
        {
            Server = server;
            Player.Reset();
            GameStateData.ClearAllData();
            CommandsManager.Clear();
            Player.Out = _output;
            Player.Start(EditorScene.Name, EditorScene.Build);
            for (int i = 0; i < 60 && (LoaderAdapter.IsLoadingProcess || GameStateData.GetObjectsInScene().Count == 0); i++) Player.Frame();
            Player.Frames(2);
        }

        /// <summary>Leaves no history or unsaved changes behind for the next session.</summary>
        public void Dispose()
        {
            CommandsManager.Clear();
            ProjectData.ObjectsAreChanged = false;
            Settings.Instance.Language = "en";
        }

        /// <summary>Runs host actions, one per line, as a person types them.</summary>
        protected void Act(params string[] lines)
        {
            foreach (string line in lines) Player.Execute(line);
        }

        /// <summary>What the dump shows now.</summary>
        protected string Dump()
        {
            var dump = new StringWriter();
            Player.Dump(dump);
            return dump.ToString();
        }

        /// <summary>All that was printed (the log, host messages) since the session started.</summary>
        protected string Output => _output.ToString();

        protected static ObjectController Object(int id) => GameStateData.GetObjectControllerInSceneById(id);
    }
}
