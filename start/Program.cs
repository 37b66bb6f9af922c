// The start: does the host's part of the editor's scene and runs the player loop on host actions typed as lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvavo.DesktopEditor;
using UnityEngine;
using Object = UnityEngine.Object;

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

    /// <summary>What the editor's scene holds, created in code: each part builds its objects inactive, then the parts are
    /// joined (fields that point into another part) and the roots woken, as a loaded scene is.</summary>
    public static class EditorScene
    {
        public const string Name = "DesktopEditor";
        /// <summary>The project the launcher opens: the server replacement's one project.</summary>
        public const int ProjectId = 1;

        public static void Build()
        {
            var roots = new List<GameObject>();
            EditorObjects.Build(roots);
            Toolbar.Build(roots);
            Sidebar.Build(roots);
            Inspector.Build(roots);
            Overlays.Build(roots);
            Hud.Build(roots);
            EditorObjects.Join();
            Sidebar.Join();
            Inspector.Join();
            Overlays.Join();
            Hud.Join();
            foreach (GameObject root in roots) root.SetActive(true);
            Player.Dumping += DumpSelection;
            LoaderAdapter.LoadProject(ProjectId);
        }

        /// <summary>The selection as the editor holds it, shown by the dump (a person sees it in the hierarchy and the outline).</summary>
        private static void DumpSelection(TextWriter w)
        {
            var selected = EditorController.Instance ? EditorController.Instance.SelectedObjects : null;
            w.WriteLine("selection: " + (selected == null || selected.Count == 0 ? "none" : string.Join(", ", selected.Select(o => $"{o.Name} ({o.Id})"))));
        }

        /// <summary>The editor's panels, under the editor object: EditorUIManager shows them in edit mode only.</summary>
        public static Transform EditorUI { get; internal set; }

        /// <summary>An object of the scene, woken or not.</summary>
        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>(true);
    }
}
