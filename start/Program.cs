// The start: does the host's part of the editor's scene and runs the player loop on host actions typed as lines.
using System;
using System.IO;
using UnityEngine;

namespace Evvavo.Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Player.Start(EditorScene.Name, EditorScene.Build);
            using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
                Player.Run(input);
            return 0;
        }
    }

    /// <summary>What the editor's scene holds, created in code.</summary>
    public static class EditorScene
    {
        public const string Name = "DesktopEditor";
        /// <summary>The project the launcher opens: the server replacement's one project.</summary>
        public const int ProjectId = 1;

        public static void Build()
        {
            new GameObject("ProjectDataListener").AddComponent<ProjectDataListener>();
            var gameObjects = new GameObject("GameObjects").AddComponent<GameObjects>();
            gameObjects.SpawnPoint = new GameObject("SpawnPoint").transform;
            gameObjects.SpawnPoint.SetParent(gameObjects.transform, false);
            LoaderAdapter.LoadProject(ProjectId);
        }
    }
}
