/*
 * Drives the running editor as a person would. Act sends typed input: clicks at screen points or
 * on named UI paths, keys, drags, scrolls, waits and frame steps. The tests then check the
 * editor's selection, tools, camera and scene, the text Dump gives of the screen, and, for the
 * save, what the server holds. At turns a scene point into the screen point to click, and
 * Selection turns the selected ids into a sorted comma list, so one string compares a whole
 * selection.
 */
using System.Linq;
using Evvavo;
using Evvavo.DesktopEditor;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 2-5, 8, 17-19: selecting, undo, save, the transform tools, copy and paste, the camera, outlines and colliders.</summary>
    public class JobsEditing : EditorSession
    {
        public JobsEditing(ServerFixture server) : base(server) { }

        private static EditorController Editor => EditorController.Instance;
        private static string Selection => string.Join(",", (Editor.SelectedObjects ?? new System.Collections.Generic.List<ObjectController>()).Select(o => o.Id).OrderBy(i => i));

        /// <summary>Where a person sees a point of the scene: "X Y" on the screen.</summary>
        internal static string At(Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            // Unity's screen points start at the bottom left. Depth in z is dropped and x and y
            // are rounded to whole pixels, so (959.6, 540.2, 3) gives "960 540".
            return $"{p.x:0} {p.y:0}";
        }

        [Fact]
        public void SelectByClickBoxAndCtrlAEachUndoable()
        {
            // The point (0, 0.77, 3) lies on the Table, object 2, and 960 1000 on empty space,
            // which clears the selection. The Ctrl+Z that brings all six back shows that selection
            // changes are undo steps.
            Act("click " + At(new Vector3(0f, 0.77f, 3f)));
            Assert.Equal("2", Selection);
            Act("key LeftControl A");
            Assert.Equal("1,2,3,4,5,6", Selection);
            Act("click 960 1000");
            Assert.Equal("", Selection);
            Act("key LeftControl Z");
            Assert.Equal("1,2,3,4,5,6", Selection);
            Act("drag 600 700 to 1300 300");
            Assert.Equal("2,3,4,5,6", Selection);
            Assert.Contains("selection: Table (2), Lamp (3)", Dump());
        }

        [Fact]
        public void UndoAndRedoButtonsFollowTheHistory()
        {
            // With no history yet, Undo is disabled. Undoing the click selection enables Redo, and
            // redoing it disables Redo again, as nothing is left to redo.
            Assert.Contains("Undo  [button, disabled]", Dump());
            Act("click " + At(new Vector3(0f, 0.77f, 3f)), "click Toolbar/Bar/Undo");
            Assert.Equal("", Selection);
            Assert.Contains("Redo  [button]", Dump());
            Act("click Toolbar/Bar/Redo");
            Assert.Equal("2", Selection);
            Assert.Contains("Redo  [button, disabled]", Dump());
            Act("key LeftControl Z", "key LeftControl Y");
            Assert.Equal("2", Selection);
        }

        [Fact]
        public void ToolsPivotSpaceAndAGizmoDragOfOneUndoStep()
        {
            // E, Z and X leave the Rotate tool, Center pivot and World space. W, Z and X then set
            // what the later drag relies on: it grabs 40 pixels right of the table's pivot and
            // pulls 100 pixels further right.
            Act("click " + At(new Vector3(0f, 0.77f, 3f)), "key E", "key Z", "key X");
            Assert.Equal(EditorTool.Rotate, Editor.CurrentTool);
            Assert.Equal(PivotMode.Center, Editor.CurrentPivotMode);
            Assert.Equal(SpaceMode.World, Editor.CurrentSpaceMode);
            Assert.Contains("Center  [button]", Dump());
            Act("key W", "key Z", "key X");
            Vector3 pivot = Camera.main.WorldToScreenPoint(Object(2).transform.position);
            Act($"drag {pivot.x + 40:0} {pivot.y:0} to {pivot.x + 140:0} {pivot.y:0}");
            Assert.True(Object(2).transform.position.x > 0.5f, Object(2).transform.position + " " + pivot + Dump());
            // One Ctrl+Z puts x back to 0 within three decimals, so the whole drag was a single
            // undo step.
            Act("key LeftControl Z");
            Assert.Equal(0f, Object(2).transform.position.x, 3);
        }

        [Fact]
        public void CopyPasteAndDuplicateMakeNewObjects()
        {
            // The copied Table comes with its one child. Each paste is checked after two frames,
            // and the toolbar paste selects the new Table and Lamp.
            Act("click " + At(new Vector3(0f, 0.77f, 3f)), "key LeftControl C", "key LeftControl V", "frame 2");
            var tables = GameStateData.GetObjectsInScene().Where(o => o.Name == "Table").ToList();
            Assert.Equal(2, tables.Count);
            Assert.Single(tables.Last().Children);
            Act("click Toolbar/Bar/Paste", "frame 2");
            Assert.Equal(3, GameStateData.GetObjectsInScene().Count(o => o.Name == "Table"));
            Assert.Equal("Table,Lamp", string.Join(",", Editor.SelectedObjects.Select(o => o.Name)));
            Act("click " + At(new Vector3(1.5f, 0.45f, 3f)), "key LeftControl D", "frame 2");
            Assert.Equal(2, GameStateData.GetObjectsInScene().Count(o => o.Name == "Chair"));
            Assert.Equal(GameStateData.GetObjectsInScene().Count, GameStateData.GetObjectsInScene().Select(o => o.Id).Distinct().Count());

            // In a focused field (a row's name after F2) they copy and paste its text, not objects.
            int count = GameStateData.GetObjectsInScene().Count;
            const string rows = "Hierarchy/Scroll/Viewport/Content/";
            // Floor's name is copied in its field and pasted into Picture's name, which is still
            // being edited. Clicking elsewhere commits it, so object 6 is renamed and no object is
            // added.
            Act("click Tabs/Hierarchy", "frame 2", $"click {rows}Floor/Name", "key F2", "key LeftControl C", "key Escape",
                $"click {rows}Picture/Name", "key F2", "key LeftControl V", "frame 2");
            Assert.Contains("Name  [input \"Floor\", editing]", Dump());
            Act("click 960 900", "frame 2");
            Assert.Equal("Floor", Object(6).Name);
            Assert.Equal(count, GameStateData.GetObjectsInScene().Count);

            // Pasted into a scene left with no objects, after a duplicate: all of it is selected.
            Act("key LeftControl A", "key Delete", "click Toolbar/Bar/Paste", "frame 2");
            Assert.Equal("Table,Lamp", string.Join(",", GameStateData.GetObjectsInScene().Select(o => o.Name)));
            Assert.Equal("Table,Lamp", string.Join(",", Editor.SelectedObjects.Select(o => o.Name)));
        }

        [Fact]
        public void CameraFocusesZoomsAndPans()
        {
            Vector3 start = Camera.main.transform.position;
            // F, followed by 60 frames, brings the camera nearer the table. Scroll 1 moves it
            // forward along z, and dragging 100 pixels right with button 2 held moves it to lower
            // x.
            Act("click " + At(new Vector3(0f, 0.77f, 3f)), "key F", "frame 60");
            Assert.True(Vector3.Distance(Camera.main.transform.position, Object(2).transform.position) < Vector3.Distance(start, Object(2).transform.position));
            Vector3 focused = Camera.main.transform.position;
            Act("scroll 1", "frame 2");
            Assert.True(Camera.main.transform.position.z > focused.z);
            Act("mouse 900 500", "mousedown 2", "mouse 1000 500", "mouseup 2");
            Assert.True(Camera.main.transform.position.x < focused.x);
            Vector3 panned = Camera.main.transform.position;
            Act("mousedown 1", "hold W", "wait 0.5", "release W", "mouseup 1");
            Assert.True(Vector3.Distance(Camera.main.transform.position, panned) > 0.5f);
        }

        [Fact]
        public void HoveredAndSelectedObjectsAreOutlined()
        {
            // Dump marks outlined objects with "[outline". The hovered Chair is outlined, and once
            // the Table is selected and the mouse moved off, only the Table is.
            Act("mouse " + At(new Vector3(1.5f, 0.45f, 3f)), "frame 2");
            Assert.Contains("Chair  pos (1.50, 0.00, 3.00)  [outline", Dump());
            Act("click " + At(new Vector3(0f, 0.77f, 3f)), "mouse 960 1000", "frame 2");
            string dump = Dump();
            Assert.Contains("Table  pos (0.00, 0.00, 3.00)  [outline", dump);
            Assert.DoesNotContain("Chair  pos (1.50, 0.00, 3.00)  [outline", dump);
            // The mask has a single bit, 1 shifted by the Highlight layer's index, so layer 8, for
            // example, gives 256.
            Assert.Equal(1 << LayerMask.NameToLayer("Highlight"), Object(2).GetComponent<HighlightPlus.HighlightEffect>().camerasLayerMask.value);

            // Turned off and on again while selected, the table gets its own look back when deselected.
            Act("click Header/Active", "click Header/Active", "click 960 1000");
            Assert.Null(Object(2).GetComponent<Highlighter>().Config);
        }

        [Fact]
        public void CollidersCycleAndTheirOutlinesAreDrawnInPlay()
        {
            // Ctrl+Alt+C turns collider display to edges, and the button steps on to solid. In
            // play mode, Dump reports a count of GL triangles drawn.
            Act("key LeftControl LeftAlt C");
            Assert.Equal(ColliderVisualizationType.Edges, Editor.CurrentColliderVisualizationType);
            Assert.Contains("Colliders: edges  [button]", Dump());
            Act("click \"Colliders: edges\"");
            Assert.Equal(ColliderVisualizationType.Solid, Editor.CurrentColliderVisualizationType);
            Act("click Toolbar/Bar/Play", "frame 2");
            Assert.Matches("GL: [0-9]+ TRIANGLES", Dump());
        }
    }

    /// <summary>Job 4, with a server of its own: the save changes what the server holds.</summary>
    public class JobSave : EditorSession
    {
        public JobSave(ServerFixture server) : base(server) { }

        [Fact]
        public void SaveSendsTheChangedSceneAndClearsTheTitleMark()
        {
            // The click at 1156 436 picks an object for the Delete. The unsaved change shows as a
            // trailing "*" in the window title and an enabled Save.
            Act("click 1156 436", "key Delete", "frame 2");
            Assert.EndsWith("*", Player.WindowTitle());
            Assert.Contains("Save  [button]", Dump());
            // After Ctrl+S the server holds 4 objects for scene 1 of project 1, the title loses
            // its mark and Save is disabled.
            Act("key LeftControl S", "frame 2");
            Assert.Equal(4, Server.Get("/projects/1/scenes/1/objects").Count());
            Assert.False(Player.WindowTitle().EndsWith("*"));
            Assert.Contains("Save  [button, disabled]", Dump());

            // The saved values come back in their properties' types when the scene is loaded again.
            Act("click Play", "key Escape", "wait 0.5", "click MenuContainer/DesktopEditor", "wait 2", "click 960 487", "click 1037 367");
            Assert.Contains("Input  [input \"dining\"]", Dump());
            Assert.DoesNotContain("Can't create property field", Output);
        }
    }
}
