/*
 * Tests editor UI pieces built by hand under a fresh Canvas: a number field, lenient parsing, a
 * dropdown, a slider, and copying a field's selection. Widget makes and places RectTransform
 * objects, and Loaded adds a component whose serialized fields are set while the object is
 * inactive. Run feeds action lines to Player and returns what they printed; it is internal, so
 * other test classes use it as well. The constructor resets the player before each test builds its
 * widgets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evvavo.DesktopEditor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class Ui
    {
        private readonly Transform _canvas;

        public Ui()
        {
            Player.Reset();
            _canvas = new GameObject("Canvas", typeof(Canvas)).transform;
        }

        /// <summary>A UI object under a parent, placed from the parent's centre; its components are added once it is placed.</summary>
        private static GameObject Widget(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            // Passing false keeps local values, so the anchored position and size are taken in the
            // parent's space.
            rt.SetParent(parent, false);
            rt.anchoredPosition = position;
            rt.sizeDelta = size;
            foreach (Type c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>Adds a component with its serialized fields filled before Awake, as a scene does.</summary>
        private static T Loaded<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            // Unity delays Awake on an inactive object until it is activated, so the fields are
            // set first. Restoring activeSelf rather than forcing true keeps an object that was
            // inactive inactive.
            bool active = go.activeSelf;
            go.SetActive(false);
            var c = go.AddComponent<T>();
            foreach (var (field, value) in fields) Player.SetField(c, field, value);
            go.SetActive(active);
            return c;
        }

        /// <summary>Runs typed host actions and returns what they printed.</summary>
        internal static string Run(string actions)
        {
            var output = new StringWriter();
            Player.Out = output;
            // finally puts console output back even when Run throws.
            try { Player.Run(new StringReader(actions)); }
            finally { Player.Out = Console.Out; }
            return output.ToString();
        }

        [Fact]
        public void NumberFieldRefusesLettersASecondMinusAndASecondDecimalMark()
        {
            GameObject x = Widget("X", _canvas, Vector2.zero, new Vector2(80f, 30f), typeof(Image), typeof(TMP_InputField));
            var field = x.GetComponent<TMP_InputField>();
            field.text = "5";
            var axis = Loaded<VectorComponentInputField>(x, ("_inputField", field));
            axis.ContentType = TMP_InputField.ContentType.IntegerNumber;
            int ended = 0;
            axis.EndEdit += a => ended++;

            // As an integer, "-1a-2." keeps only "-12": the letter, the second minus and the
            // decimal mark are dropped. The newline ends the edit once and takes focus away.
            Run("type X -1a-2.\n");
            Assert.Equal("-12", field.text);
            Assert.Equal(-12f, axis.Value);
            Assert.Equal(1, ended);
            Assert.False(field.isFocused);

            axis.ContentType = TMP_InputField.ContentType.DecimalNumber;
            // As a decimal, "1.2,3" becomes "1.23": the comma counts as a second decimal mark and
            // is dropped.
            Run("type X 1.2,3\n");
            Assert.Equal("1.23", field.text);
            // A minus typed after the digits is refused, so the text stays "1.23"; each newline
            // submits, which brings the EndEdit count to 3.
            Run("click 10 10\ntype X -\n");
            Assert.Equal("1.23", field.text);
            Assert.Equal(3, ended);
        }

        [Fact]
        public void LenientParsingAcceptsCommasClampsAndTruncatesButRefusesText()
        {
            Assert.True(ParseUtils.TryParse("1,5", typeof(float), out object f));
            // The comma is accepted as the decimal mark: "1,5" parses as 1.5.
            Assert.Equal(1.5f, f);
            Assert.Equal(1E-07, PropertyFieldUtils.Parse("1E-07", typeof(double)));
            Assert.True(ParseUtils.TryParse("300", typeof(byte), out object b));
            // A value too large for the type is clamped: 300 becomes byte 255.
            Assert.Equal((byte)255, b);
            Assert.True(ParseUtils.TryParse("2.7", typeof(int[]), out object i));
            // For int[] the result is a single int, and 2.7 is truncated to 2.
            Assert.Equal(2, i);
            Assert.True(ParseUtils.TryParse("-1", typeof(bool), out object no));
            // "-1" parses as a bool, and gives false.
            Assert.Equal(false, no);
            Assert.False(ParseUtils.TryParse("abc", typeof(int), out _));
            Assert.False(ParseUtils.TryParse(null, typeof(string), out _));
            // Vector3 is not supported: the call returns false and the out value is null.
            Assert.False(ParseUtils.TryParse("1", typeof(Vector3), out object none));
            Assert.Null(none);
        }

        [Fact]
        public void ChosenDropdownEntryBecomesTheValueAndTheOpenListFitsTheLongestEntry()
        {
            GameObject dd = Widget("Mode", _canvas, Vector2.zero, new Vector2(160f, 30f), typeof(Image));
            var caption = Widget("Label", dd.transform, Vector2.zero, new Vector2(160f, 30f), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            GameObject template = Widget("Template", dd.transform, new Vector2(0f, -100f), new Vector2(160f, 150f), typeof(Image));
            GameObject content = Widget("Content", template.transform, Vector2.zero, new Vector2(160f, 150f));
            GameObject item = Widget("Item", content.transform, Vector2.zero, new Vector2(160f, 30f), typeof(Image), typeof(Toggle));
            var itemText = Widget("Item Label", item.transform, Vector2.zero, new Vector2(160f, 30f), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            itemText.fontSize = 20f;
            var dropdown = Loaded<FlexibleDropdown>(dd, ("template", (RectTransform)template.transform), ("captionText", caption), ("itemText", itemText));
            dropdown.AddOptions(new List<string> { "Alpha", "Beta", "Gamma Delta Long" });
            var chosen = new List<int>();
            dropdown.onValueChanged.AddListener(chosen.Add);

            // The click opens the list, which is created as a "Dropdown List" child of the
            // dropdown.
            Run("click Mode\n");
            Assert.True(dropdown.IsExpanded);
            var list = (RectTransform)dd.transform.Find("Dropdown List");
            // 16 characters of half a 20 px em, plus 18 px padding on each side.
            Assert.Equal(196f, list.sizeDelta.x);

            // Choosing Beta reports index 1 exactly once, puts it in the caption and closes the
            // list, so the dump shows the dropdown's value and no open list.
            string text = Run("choose Mode Beta\ndump\n");
            Assert.Equal(new[] { 1 }, chosen);
            Assert.Equal("Beta", caption.text);
            Assert.False(dropdown.IsExpanded);
            Assert.Contains("Mode  [dropdown \"Beta\"]", text);
            Assert.DoesNotContain("Dropdown List", text);
        }

        [Fact]
        public void SliderDragReportsItsStartAndEndValues()
        {
            GameObject go = Widget("Size", _canvas, Vector2.zero, new Vector2(200f, 20f));
            var slider = go.AddComponent<CustomSlider>();
            slider.maxValue = 10f;
            // Both drag events get fresh instances before listeners are added to them.
            slider.DragStarted = new Slider.SliderEvent();
            slider.DragEnded = new Slider.SliderEvent();
            var events = new List<string>();
            // The invariant culture makes 7.5 print with a dot whatever the machine's locale is.
            slider.DragStarted.AddListener(v => events.Add("start " + v.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            slider.DragEnded.AddListener(v => events.Add("end " + v.ToString(System.Globalization.CultureInfo.InvariantCulture)));

            // The slide starts from the initial value, 0, so the start event reports 0 and the end
            // event reports 7.5.
            Run("slide Size 7.5\n");

            Assert.Equal(7.5f, slider.value, 3);
            Assert.Equal(new[] { "start 0", "end 7.5" }, events);
        }

        [Fact]
        public void CopyTakesTheFocusedFieldsSelection()
        {
            GameObject name = Widget("Name", _canvas, Vector2.zero, new Vector2(200f, 30f), typeof(Image), typeof(TMP_InputField));
            var field = name.GetComponent<TMP_InputField>();
            field.text = "hello world";
            // The selection is set after the click has focused the field; positions 6 to 11 cover
            // "world".
            Run("click Name\n");
            field.selectionAnchorPosition = 6;
            field.selectionFocusPosition = 11;

            // The selected text of the focused field is what ends up in the system copy buffer.
            TextBuffer.AddToBuffer();

            Assert.Equal("world", GUIUtility.systemCopyBuffer);
        }
    }
}
