/*
 * Edits scene objects through the inspector panel with the same text commands and checks each
 * result in two places: the dump of the UI and the objects themselves, through Object(id), Sample
 * for a behaviour component on the object's root and Stored for the value saved for an inspector
 * property. Almost every edit is followed by Ctrl+Z, and the assert then expects the scene's
 * starting value, such as the lamp's height of 0.8 or its intensity of 2.5, so each edit has to
 * make exactly one undo step. Selection is made by clicking fixed screen points, so the camera
 * must still have its starting view.
 */
using System.Linq;
using Evvavo;
using Evvavo.Samples;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 6, 7, 10, 12 and 13: the inspector panel and the windows its fields open, driven as a person would.</summary>
    public class JobsInspector : EditorSession
    {
        // Screen points of the scene's objects as the editor camera first sees them.
        private const string Lamp = "click 960 487", Ball = "click 1160 393", Table = "click 1037 367", Chair = "click 1156 436",
            Picture = "click 726 528", Floor = "click 960 180";
        private const string Undo = "key LeftControl Z";

        public JobsInspector(ServerFixture server) : base(server) { }

        /// <summary>
        /// Looks up the object by id and returns component T from its root game object.
        /// </summary>
        private static T Sample<T>(int id) where T : Component => Object(id).RootGameObject.GetComponent<T>();

        /// <summary>
        /// Takes the first inspector property whose reflected name matches; First throws if none
        /// does, and a property without data gives null.
        /// </summary>
        private static object Stored(int id, string property)
            => Object(id).InspectorProperties.Values.First(p => p.PropertyInfo.Name == property).Data?.PropertyValue.GetPropertyRealValue();

        [Fact]
        public void Job6_TypedPositionMovesTheObjectInOneUndoStep_DifferingValuesShowADash()
        {
            Act(Lamp, "type Position/Y 1.5");
            Assert.Equal(1.5f, Object(3).transform.localPosition.y, 4);
            Assert.Contains("Y  [input \"1.5\"]", Dump());

            // One Ctrl+Z brings the lamp back to 0.8, so the typed value made one undo step.
            Act(Undo);
            Assert.Equal(0.8f, Object(3).transform.localPosition.y, 4);

            // With the ball added by Ctrl+click, X is 0 on both objects and shows 0, while Y
            // differs and shows a dash.
            Act("hold LeftControl", Ball, "release LeftControl");
            string dump = Dump();
            Assert.Contains("X  [input \"0\"]", dump);
            Assert.Contains("Y  [input \"-\"]", dump);

            // The letter in 1a5 is dropped and 15 is applied, as the lamp's new X shows.
            Act("type Position/X 1a5");
            Assert.Equal(15f, Object(3).transform.localPosition.x, 4);
        }

        [Fact]
        public void Job7_DeleteRemovesTheObjectWithItsChildren_UndoBringsThemBackWithTheirIds()
        {
            // Delete pressed while the X field has focus edits the text and leaves the table in
            // place.
            Act(Table, "click Position/X", "key Delete");
            Assert.Equal("Table", Object(2).Name);

            // The Delete button removes the table, id 2, together with its child lamp, id 3.
            Act("click Actions/Buttons/Delete");
            Assert.Null(Object(2));
            Assert.Null(Object(3));
            Assert.DoesNotContain("Lamp  pos", Dump());

            // Undo restores both with their ids and the lamp parented to the table again.
            Act(Undo);
            Assert.Equal("Table", Object(2).Name);
            Assert.Equal("Lamp", Object(3).Name);
            Assert.Equal(Object(2).transform, Object(3).transform.parent);
        }

        [Fact]
        public void Job10_HeaderNameFieldRenames_BlankIsRefused()
        {
            Act(Lamp, "type Header/Name \"Desk lamp\"");
            Assert.Equal("Desk lamp", Object(3).Name);

            // An empty name is refused and makes no undo step, so the next single undo goes back
            // to the original name.
            Act("type Header/Name \"\"");
            Assert.Equal("Desk lamp", Object(3).Name);

            Act(Undo);
            Assert.Equal("Lamp", Object(3).Name);
        }

        [Fact]
        public void Job12_HeaderFlagsApplyToTheSelection_AndUndo()
        {
            Act(Lamp, "hold LeftControl", Ball, "release LeftControl");
            // Four header flags are clicked with both objects selected, and each click sets its
            // flag on both.
            Act("click Header/EnableInLogicEditor", "click Header/LockChildren", "click Header/Selectable", "click Header/Active");
            foreach (int id in new[] { 3, 5 })
            {
                Assert.True(Object(id).EnableInLogicEditor);
                Assert.True(Object(id).LockChildren);
                Assert.False(Object(id).SelectableInEditor);
                Assert.False(Object(id).ActiveSelf);
            }

            // Four undos, one per flag, restore all of them on both objects.
            Act(Undo, Undo, Undo, Undo);
            foreach (int id in new[] { 3, 5 })
            {
                Assert.False(Object(id).EnableInLogicEditor);
                Assert.False(Object(id).LockChildren);
                Assert.True(Object(id).SelectableInEditor);
                Assert.True(Object(id).ActiveSelf);
            }
        }

        [Fact]
        public void Job13_BoolRangeEnumNumberAndMethodFields()
        {
            Act(Lamp, "click \"On [BoolField]/Toggle\"");
            Assert.False(Sample<SampleLamp>(3).On);
            Act("slide \"Intensity [RangeField]/Slider\" 6");
            Assert.Equal(6f, Sample<SampleLamp>(3).Intensity);
            Assert.Contains("Input  [input \"6\"]", Dump());
            Act("choose \"Mode [EnumField]/Dropdown\" Pulsing");
            Assert.Equal(LampMode.Pulsing, Sample<SampleLamp>(3).Mode);

            // The three edits are undone in reverse order: mode, then intensity, then the toggle.
            Act(Undo);
            Assert.Equal(LampMode.Steady, Sample<SampleLamp>(3).Mode);
            Act(Undo);
            Assert.Equal(2.5f, Sample<SampleLamp>(3).Intensity);
            Act(Undo);
            Assert.True(Sample<SampleLamp>(3).On);
            // A value past the range, typed and ended at once, is clamped and applied.
            Act("type \"Intensity [RangeField]/Input\" 20");
            Assert.Equal(8f, Sample<SampleLamp>(3).Intensity);
            Assert.Contains("Input  [input \"8\"]", Dump());
            Act(Undo);
            Assert.Equal(2.5f, Sample<SampleLamp>(3).Intensity);

            // The method button calls Switch on the lamp, which is on again after the undos, and
            // its log line reaches Output.
            Act("click \"Switch [MethodButton]/Button\"");
            Assert.Contains("Lamp: lamp off", Output);

            // Text typed into the Legs field is parsed into the integer 3.
            Act(Table, "type \"Legs [TextField]/Input\" 3", "type \"Label [TextField]/Input\" Desk");
            Assert.Equal(3, Sample<SampleFurniture>(2).Legs);
            Assert.Equal("Desk", Sample<SampleFurniture>(2).Label);
            Act(Undo);
            Assert.Equal("Oak table", Sample<SampleFurniture>(2).Label);
            // An edit begun on a field showing "-" leaves the earlier edit's undo step as it was.
            Act("click \"Label [TextField]/Name\"", "type \"Label [TextField]/Input\" -", "click \"Label [TextField]/Name\"",
                "type \"Label [TextField]/Input\" B", Undo, "key LeftControl Y");
            Assert.Equal("-", Sample<SampleFurniture>(2).Label);
        }

        [Fact]
        public void Job13_ColourThroughThePickerWindow_Vector3AndArrayFields()
        {
            // Dragging the picker's green slider to 1 changes only the green channel, which undo
            // returns to 0.2.
            Act(Ball, "click \"Colour [ColorField]/Swatch\"", "slide ColorPicker/Green 1");
            Assert.Equal(1f, Sample<SampleShape>(5).Colour.g, 3);
            Act(Undo);
            Assert.Equal(0.2f, Sample<SampleShape>(5).Colour.g, 3);

            Act(Table, "type \"Size [Vector3Field]/X\" 2");
            Assert.Equal(2f, Sample<SampleFurniture>(2).Size.x);
            Act(Undo);
            Assert.Equal(1.2f, Sample<SampleFurniture>(2).Size.x, 4);
            // The Vector2 grid holds integers, so 3 is stored as 3 and undo returns 0.
            Act("type \"Grid [Vector2Field]/Y\" 3");
            Assert.Equal(3, Sample<SampleFurniture>(2).Grid.y);
            Act(Undo);
            Assert.Equal(0, Sample<SampleFurniture>(2).Grid.y);

            // Removing the only tag leaves an empty array; undo brings back the same element.
            Act(Chair, "click \"Tags [ArrayField]/Container/TextField(Clone)/Minus(Clone)\"");
            Assert.Empty(Sample<SampleFurniture>(4).Tags);
            Act(Undo);
            Assert.Equal(new[] { "wood" }, Sample<SampleFurniture>(4).Tags);
            // Plus adds a second element, labelled by its index as Element 1.
            Act("click \"Tags [ArrayField]/Plus\"");
            Assert.Equal(2, Sample<SampleFurniture>(4).Tags.Length);
            Assert.Contains("\"Element 1\"", Dump());
            Act(Undo);
            Assert.Single(Sample<SampleFurniture>(4).Tags);
            Act("type \"Tags [ArrayField]/Container/TextField(Clone)/Input\" pine");
            Assert.Equal(new[] { "pine" }, Sample<SampleFurniture>(4).Tags);
            Act(Undo);
            Assert.Equal(new[] { "wood" }, Sample<SampleFurniture>(4).Tags);
        }

        [Fact]
        public void Job13_ResourcePickedFromTheWindowAndCleared()
        {
            // The filter leaves one result, and clicking it stores that resource's id in the
            // picture's Sprite property and shows its name.
            Act(Picture, "click \"Sprite [ResourceField]/Value\"", "wait 1", "type ResourceWindow/Filter Brick", "wait 1",
                "click ResourceToggleButton(Clone)");
            Assert.Equal("5e5f0000-0000-4000-8000-000000000002", Stored(6, "Sprite"));
            Assert.Contains("Text  \"Brick\"", Dump());

            // Clear stores null, and undo brings the id back.
            Act("click \"Sprite [ResourceField]/Clear\"");
            Assert.Null(Stored(6, "Sprite"));
            Act(Undo);
            Assert.Equal("5e5f0000-0000-4000-8000-000000000002", Stored(6, "Sprite"));

            // Assert.Same checks identity: the table's poster must hold the very texture object
            // that GameStateData keeps for the chosen resource.
            Act(Table, "click \"Poster [ResourceField]/Value\"", "wait 1", "type ResourceWindow/Filter Marble", "wait 1",
                "click ResourceToggleButton(Clone)", "wait 1");
            Assert.Same(GameStateData.GetResource("5e5f0000-0000-4000-8000-000000000003").Value, Sample<SampleDisplay>(2).Poster.Texture);
        }

        [Fact]
        public void Job13_MixedValuesOfASelectionShowUndefined_AnEditSetsThemAll()
        {
            // The ball and the floor differ in Glossy, so the field shows Undefined; one toggle
            // click sets it on both.
            Act(Ball, "hold LeftControl", Floor, "release LeftControl");
            Assert.Contains("Undefined", Dump());

            Act("click \"Glossy [BoolField]/Toggle\"");
            Assert.True(Sample<SampleShape>(1).Glossy);
            Assert.True(Sample<SampleShape>(5).Glossy);
        }
    }
}
