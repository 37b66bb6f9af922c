/*
 * Drives the editor's left sidebar with typed actions passed to Act and checks the result in two
 * ways: against the text from Dump, and against the scene objects returned by Object and Selected.
 * Each test first opens its tab through Tab, and then addresses rows by paths built from Rows and
 * each object's display name. Server.Command changes the shared server's data partway through a
 * test. The wait that follows gives the editor time to take up the change before the next dump is
 * read. The second class runs its server-side removals on a server of its own, so they never reach
 * the library the first class's tests read.
 */
using System.Linq;
using Evvavo;
using Evvavo.DesktopEditor;
using Evvavo.Public;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The left sidebar's jobs (9, 10, 11, 14, 15) as the start joins it.</summary>
    public class JobsSidebar : EditorSession
    {
        /// <summary>
        /// Path prefix of the hierarchy panel's row list; a row's clickable label is this plus the
        /// object's shown name and "/Name", as in Rows + "Chair/Name".
        /// </summary>
        private const string Rows = "Hierarchy/Scroll/Viewport/Content/";

        public JobsSidebar(ServerFixture server) : base(server) { }

        /// <summary>
        /// Single throws unless exactly one object is selected, so every use of Selected also
        /// checks that the selection holds one object; a null selection list gives null through the
        /// ?. operator.
        /// </summary>
        private static ObjectController Selected => EditorController.Instance.SelectedObjects?.Single();

        /// <summary>Opens a tab of the sidebar, the pointer on it first as a person's is.</summary>
        private void Tab(string name) => Act("hover Tabs/" + name, "click Tabs/" + name, "frame 2");

        [Fact]
        public void Job09_TheHierarchyShowsTheScenesObjectsSelectsOnClickAndFiltersByName()
        {
            Tab("Hierarchy");
            // The dump shows each row as its name, two spaces and a bracketed state; the scene row
            // is level 0 and the four root objects are level 1.
            string tree = Dump();
            Assert.Contains("Main hall  [item level 0]", tree);
            foreach (string root in new[] { "Floor", "Table", "Chair", "Picture" }) Assert.Contains(root + "  [item level 1]", tree);

            // The click lands on the label of Chair's row, which selects the object that Object(4)
            // returns and marks that row as selected.
            Act($"click {Rows}Chair/Name");
            Assert.Same(Object(4), Selected);
            Assert.Contains("Chair  [item level 1, selected]", Dump());

            // The scene is renamed on the server, and the 1.5 s wait lets the editor take up the
            // change before the top row is checked.
            Server.Command("rename scene Gallery");
            Act("wait 1.5");
            Assert.Contains("Gallery  [item level 0]", Dump());

            // With a filter the list is flat: "ch" matches Chair, which is then shown at level 0
            // and keeps its selection, while Floor drops out.
            Act("type Hierarchy/Filter ch", "frame 2");
            tree = Dump();
            Assert.Contains("Chair  [item level 0, selected]", tree);
            Assert.DoesNotContain("Floor  [item", tree);
            // A scene rename arriving while the filter is set must not bring unmatched rows back.
            Server.Command("rename scene Hall");
            Act("wait 1.5");
            Assert.DoesNotContain("Floor  [item", Dump());

            // A "t:" prefix filters by type instead of name: Ball is listed for "t:sphere"
            // although its name does not contain that text.
            Act("type Hierarchy/Filter t:sphere", "frame 2");
            Assert.Contains("Ball  [item level 0]", Dump());
        }

        [Fact]
        public void Job10_F2OrASlowSecondClickRenamesARowsObjectRefusesABlankNameAndIsUndoable()
        {
            Tab("Hierarchy");
            // F2 on the selected row opens its name for editing; typing commits "Ground" to object
            // 1, and the row stays selected under the new name.
            Act($"click {Rows}Floor/Name", "key F2", $"type {Rows}Floor/Name Ground", "frame 2");
            Assert.Equal("Ground", Object(1).Name);
            Assert.Contains("Ground  [item level 1, selected]", Dump());

            // A second click 0.6 s after the first also starts renaming; an empty name is refused,
            // so both the object and its row keep "Ground".
            Act($"click {Rows}Ground/Name", "wait 0.6", $"click {Rows}Ground/Name", $"type {Rows}Ground/Name \"\"", "frame 2");
            Assert.Equal("Ground", Object(1).Name);
            Assert.Contains("Ground  [item level 1, selected]", Dump());

            // A single undo gets back to "Floor", so the refused blank name left no step of its
            // own on the undo stack.
            Act("key LeftControl Z", "frame 2");
            Assert.Equal("Floor", Object(1).Name);
        }

        [Fact]
        public void Job11_ARowDroppedOntoAnotherMovesItsObjectUnderThatOneUndoably()
        {
            Tab("Hierarchy");
            // Dropping Chair's label on Floor's label makes object 1 the parent of object 4;
            // Floor's row stays at level 1 as the new parent.
            Act($"drag {Rows}Chair/Name to {Rows}Floor/Name", "frame 2");
            Assert.Same(Object(1), Object(4).Parent);
            Assert.Contains("Floor  [item level 1]", Dump());

            // Undo puts Chair back among the roots, where Parent is null.
            Act("key LeftControl Z", "frame 2");
            Assert.Null(Object(4).Parent);
        }

        [Fact]
        public void Job14_ALibraryTileDraggedIntoTheViewSpawnsTheObjectSelectedButAPaidOneOpensThePaidWindow()
        {
            Tab("Objects");
            // The 2 s wait comes before the status line is read, and it then counts one match for
            // "ch"; clearing the filter shows the full list again before the drag.
            Act("type Library/Filter ch", "wait 2");
            Assert.Contains("Status  \"Library objects: 1\"", Dump());
            Act("type Library/Filter \"\"", "wait 1");
            // The count is taken after the filter is cleared, so each later check can require that
            // exactly one object was added.
            int count = GameStateData.GetObjectsInScene().Count;
            // The tile is dropped on a screen point inside the 3D view; the new Cube becomes the
            // single selection.
            Act("drag Library/Scroll/Viewport/Content/Cube to 960 540", "frame 3");
            Assert.Equal(count + 1, GameStateData.GetObjectsInScene().Count);
            Assert.Equal("Cube", Selected.Name);

            // Carriage returns are removed so that "Robot\n" matches a row whose text ends at
            // Robot, whatever the line endings are.
            Assert.Contains("Robot\n", Dump().Replace("\r", ""));
            // Robot is a paid object: the drop adds nothing, so the count stays at count + 1, and
            // a window titled "Paid object" opens instead.
            Act("drag Library/Scroll/Viewport/Content/Robot to 960 540", "frame 3");
            Assert.Equal(count + 1, GameStateData.GetObjectsInScene().Count);
            Assert.Contains("Title  \"Paid object\"", Dump());
        }

        [Fact]
        public void Job15_TheResourceLibraryListsResourcesByTypeFiltersAndSpawnsAnImageDraggedIntoTheView()
        {
            Tab("Resources");
            // The wait gives the resource list time to fill before the dump is read.
            Act("wait 1");
            string list = Dump();
            foreach (string resource in new[] { "Wood", "Brick", "Chair model", "Birds", "Intro" }) Assert.Contains(resource + "\n", list.Replace("\r", ""));
            // Singleline regex checks the order across the whole listing, so resources of one type
            // stay together and the types come in a fixed sequence.
            Assert.Matches("(?s)Marble.*Chair model.*Vase model.*Birds.*Rain.*Intro", list);

            Act("type Resources/Filter Bri", "wait 1");
            Assert.Contains("Status  \"Resources: 1\"", Dump());
            // Unlike the drag action, this walks the pointer from the tile to the view in steps
            // with the button held down, as a hand would move it.
            Act("hover Resources/Scroll/Viewport/Content/Brick", "mousedown", "mouse 700 400", "mouse 800 300", "mouse 960 540", "mouseup", "wait 1");
            Assert.DoesNotContain("Error", Output);
            ObjectController image = Selected;
            Assert.Equal("Image", image.Name);
            const string brick = "5e5f0000-0000-4000-8000-000000000002";
            Assert.Equal(brick, image.InspectorProperties["EvvavoImage_d7a101f7__Sprite"].Data.PropertyValue.ResourceGuid);
            EvvavoObject shows = image.GetComponentInChildren<EvvavoObject>();
            // The sprite is read by reflection from the component found under the image object;
            // its texture must be the very instance the resource cache holds for Brick's guid.
            Assert.Same(GameStateData.GetResource(brick).Value, ((Sprite)shows.GetType().GetProperty("Sprite").GetValue(shows)).texture);

            // "Chair" narrows the list to the model; the quotes keep the row name with its space
            // as one argument of the drag.
            Act("type Resources/Filter Chair", "wait 1", "drag \"Resources/Scroll/Viewport/Content/Chair model\" to 960 540", "wait 1");
            Assert.Equal("Model", Selected.Name);
            // The spawned Model counts as loaded only if its first child is active in the
            // hierarchy.
            Assert.True(Selected.transform.GetChild(0).gameObject.activeInHierarchy);
        }
    }

    /// <summary>Job 16 on a server of its own, since it removes from the server's library.</summary>
    public class JobsSidebarServerChanges : EditorSession
    {
        public JobsSidebarServerChanges(ServerFixture server) : base(server) { }

        [Fact]
        public void Job16_ObjectsAndResourcesRemovedOnTheServerAreListedWithTheSceneObjectsUsingThem()
        {
            // A second Cube deleted leaves the Floor's Cube in its package.
            Act("wait 1", "drag Library/Scroll/Viewport/Content/Cube to 960 540", "frame 3", "key Delete", "frame 2");
            // Three library changes at once: the missing-objects window then names Table and the
            // missing-resources window names the Image property that uses the removed resource.
            Server.Command("remove object 4");
            Server.Command("remove resource 1");
            Server.Command("rename object 1 Box");
            Act("wait 1.5");
            string shown = Dump();
            Assert.Contains("The library changed on the server.", shown);
            Assert.Contains("ObjectName  \"Table\"", shown);
            Assert.Contains("PropertyName  \"Image\"", shown);

            // Each entry's Focus button selects the scene object that uses the removed item:
            // Wood's selects object 6 and Table's selects object 2.
            Act("hover MissingResources/Frame/List/Viewport/Content/Wood/Focus", "click MissingResources/Frame/List/Viewport/Content/Wood/Focus");
            Assert.Same(Object(6), EditorController.Instance.SelectedObjects.Single());
            Act("click MissingObjects/Frame/List/Viewport/Content/Table/Focus");
            Assert.Same(Object(2), EditorController.Instance.SelectedObjects.Single());
            // The window is dragged by its title bar, so the click at 948 300 lands on its Close
            // button, which the dump reports as the selected UI element.
            Act("drag MissingObjects/Frame/Title to 740 300", "click 948 300");
            Assert.Contains("ui selected: /Editor/DesktopEditorUI/Windows/MissingObjects/Frame/Close", Dump());

            // A new server object can be dropped into the scene only after the library's Refresh
            // notice is clicked.
            Server.Command("create object Stool");
            Act("wait 1.5", "click Library/RefreshNotice/Refresh", "wait 1", "drag Library/Scroll/Viewport/Content/Stool to 960 540", "wait 1");
            Assert.Equal("Stool", EditorController.Instance.SelectedObjects.Single().Name);

            // The versions button's sprite shows whether the server has object updates: "version"
            // normally and "version-updated" after object 3 is updated.
            var versions = UnityEngine.Object.FindObjectOfType<ToolbarVersionButtonUpdateChecker>().GetComponent<UnityEngine.UI.Image>();
            Assert.Equal("version", versions.sprite.name);
            Server.Command("update object 3");
            Act("wait 1.5");
            Assert.Equal("version-updated", versions.sprite.name);
            // The button opens a 768x660 browser on the web host, as the dump line shows.
            Act("click Toolbar/Bar/Versions", "frame 2");
            Assert.Contains("browser 768x660 " + Settings.Instance.WebHost, Dump());
            // Replacing the objects turns the sprite back to "version"; closing the browser with
            // Escape then shows the restart notice.
            Server.Command("replace objects");
            Act("wait 1.5");
            Assert.Equal("version", versions.sprite.name);
            Act("key Escape", "frame 2");
            Assert.Contains("\"Object versions changed. The project will restart.\"", Dump());

            // Once package 1 is removed and the library refreshed, the library is empty and Cube
            // is listed as a missing object still used in the scene.
            Server.Command("remove package 1");
            Act("wait 1.5", "click Library/RefreshNotice/Refresh", "wait 1");
            Assert.Contains("Status  \"Library objects: 0\"", Dump());
            Assert.Contains("ObjectName  \"Cube\"", Dump());
        }
    }
}
