// The start: the editor's inspector panel on the right (header, transform, actions, the components' fields), the
// prefabs of its property fields, and the colour picker and resource windows the fields open.
using System.Collections.Generic;
using Empyrean.ColorPicker;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;
using Evvavo.Public;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Start
{
    /// <summary>
    /// Builds the inspector's whole object tree in code and then connects it to the editor's own
    /// components, in two phases. Build makes the objects and keeps three of them in static fields.
    /// Join reads those fields and hands them, with the controller and manager found in the scene,
    /// to the components that need them. Join therefore has to run after Build; before it, those
    /// fields are still null and Join's calls on them fail.
    /// </summary>
    internal static class Inspector
    {
        /// <summary>
        /// Anchor presets handed to the UiKit helpers: TopLeft places rows down from the top edge,
        /// Left centres a control vertically within its row, and Centre puts the floating windows
        /// in the middle of their canvas.
        /// </summary>
        private static readonly Vector2 TopLeft = new Vector2(0f, 1f), Left = new Vector2(0f, 0.5f), Centre = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Shared by every field prefab and the method button, so each property row in a component
        /// panel has the same 320 by 30 footprint.
        /// </summary>
        private static readonly Vector2 RowSize = new Vector2(320f, 30f);
        /// <summary>
        /// Kept between Build and Join so that Join can give the attribute manager the component
        /// panel template that Build made.
        /// </summary>
        private static AttributeInspector _wrapperRoot;
        /// <summary>
        /// Kept so that Join can add the controller's delete handler, which is not reachable while
        /// the panel is being built.
        /// </summary>
        private static Button _delete;
        /// <summary>
        /// Kept so that Join can give the refresh notice the library manager, which only exists
        /// once the controller is found.
        /// </summary>
        private static LibraryRefreshNotification _refreshNotice;

        internal static void Build(List<GameObject> roots)
        {
            // The list of open windows is static; a scene built anew (as each test session does) starts it empty.
            BaseWindow.AllWindows.Clear();
            // The panel and the pop-up windows get separate canvases, each made active and placed
            // under the editor UI root.
            Canvas canvas = UiKit.Canvas("Inspector", 2);
            canvas.gameObject.SetActive(true);
            canvas.transform.SetParent(EditorScene.EditorUI, false);
            // The panel is 1040 high and fills from the top down: header 0 to 110, transform rows
            // from 115, actions from 220, and the component scroll area from 290 for 750, which
            // ends at 290 + 750 = 1040.
            RectTransform panel = UiKit.Rect(canvas.transform, "Panel", Vector2.one, new Vector2(0f, -40f), new Vector2(340f, 1040f));
            UiKit.Image(panel, new Color(0.18f, 0.18f, 0.18f));
            Header(panel);
            TransformRows(panel);
            Actions(panel);

            ScrollRect components = UiKit.Scroll(panel, "Components", TopLeft, new Vector2(0f, -290f), new Vector2(340f, 750f));
            // Field prefabs sit under an inactive holder, so none of them shows or runs in the
            // panel while it only serves as a template.
            var prefabs = new GameObject("InspectorPrefabs", typeof(RectTransform));
            prefabs.SetActive(false);
            prefabs.transform.SetParent(canvas.transform, false);
            // The template is placed inside the scroll content, next to the copies the manager
            // makes.
            _wrapperRoot = WrapperRoot(components.content, prefabs.transform);

            Canvas windows = UiKit.Canvas("InspectorWindows", 20);
            windows.gameObject.SetActive(true);
            windows.transform.SetParent(EditorScene.EditorUI, false);
            // Both windows are built up front and closed through their own HideWindow buttons, so
            // there is one instance of each for all fields.
            ColorPickerWindow(windows.transform);
            ResourceWindow(windows.transform);
        }

        internal static void Join()
        {
            var controller = EditorScene.Find<EditorController>();
            var manager = EditorScene.Find<EditorAttributeInspectorManager>();
            // Player.SetField receives each field's name as a string, so these strings must match
            // the field names declared on the target types.
            Player.SetField(manager, "_editorController", controller);
            Player.SetField(manager, "WrapperRoot", _wrapperRoot);
            // The delete button calls the controller directly and does not go through the actions
            // handler built in Actions.
            _delete.onClick.AddListener(controller.DeleteSelectedObject);
            Player.SetField(_refreshNotice, "_editorLibraryManager", controller.GetComponent<EditorLibraryManager>());
        }

        /// <summary>Name, icon, ID and type of the selection, and its four flags.</summary>
        private static void Header(RectTransform panel)
        {
            // The header takes the top 110 of the panel and holds the name input and icon at the
            // top, the ID and type text below them, and the four flags beneath those.
            RectTransform header = UiKit.Rect(panel, "Header", TopLeft, Vector2.zero, new Vector2(340f, 110f));
            var handler = UiKit.Add<InspectorHeaderHandler>(header);
            TMP_InputField name = UiKit.Input(header, "Name", "", TopLeft, new Vector2(60f, -10f), new Vector2(270f, 30f));
            // onEndEdit passes the typed text, but the handler's method takes no argument, so the
            // lambda drops the text.
            name.onEndEdit.AddListener(_ => handler.OnNameEndEdit());
            name.onValueChanged.AddListener(handler.OnNameValueChanged);
            Player.SetField(handler, "_nameInputField", name);
            Player.SetField(handler, "_iconImage", UiKit.Image(UiKit.Rect(header, "Icon", TopLeft, new Vector2(10f, -10f), new Vector2(40f, 40f)), Color.white));
            Player.SetField(handler, "_idText", UiKit.Text(header, "Id", "", TopLeft, new Vector2(60f, -45f), new Vector2(100f, 20f)));
            Player.SetField(handler, "_typeText", UiKit.Text(header, "Type", "", TopLeft, new Vector2(160f, -45f), new Vector2(170f, 20f)));
            // The sprite used when nothing is selected is a blank named "no-object" and is kept
            // for the handler to switch to.
            Player.SetField(handler, "_emptySelectedObjectSprite", UiKit.Blank("no-object"));
            // The flags step 80 apart from x = 10 and are each 78 wide, so the last one, at 250,
            // ends at 328, inside the 340 panel.
            Player.SetField(handler, "_activityToggle", Flag(header, "Active", 10f));
            Player.SetField(handler, "_enableInBlocklyEditorToggle", Flag(header, "EnableInLogicEditor", 90f));
            Player.SetField(handler, "_lockedToggle", Flag(header, "LockChildren", 170f));
            Player.SetField(handler, "_selectableToggle", Flag(header, "Selectable", 250f));
        }

        /// <summary>A tri-state toggle: a button showing a checkmark when on, a dash when the selection differs.</summary>
        private static InspectorToggleButton Flag(Transform parent, string name, float x)
        {
            // The button's label is the flag's name itself.
            Button button = UiKit.Button(parent, name, name, TopLeft, new Vector2(x, -75f), new Vector2(78f, 26f));
            var toggle = button.gameObject.AddComponent<InspectorToggleButton>();
            // Both marks are children of the button, so the toggle can show either one, or
            // neither, over the same spot.
            Player.SetField(toggle, "_checkmark", Mark(button.transform, "Checkmark"));
            Player.SetField(toggle, "_undefined", Mark(button.transform, "Undefined"));
            return toggle;
        }

        private static GameObject Mark(Transform parent, string name)
        {
            // Each mark is 16 by 16 at the left edge of its button, and its blank sprite is named
            // after it in lower case, for example "checkmark".
            Image image = UiKit.Image(UiKit.Rect(parent, name, Left, new Vector2(2f, 0f), new Vector2(16f, 16f)), Color.white, UiKit.Blank(name.ToLower()));
            // Clicks pass through the mark to the button underneath; without this the mark would
            // catch clicks on the button's left end.
            image.raycastTarget = false;
            return image.gameObject;
        }

        private static void TransformRows(RectTransform panel)
        {
            // The three rows step down by 32 (0, -32, -64), each 30 high, inside a 100-high block.
            RectTransform rows = UiKit.Rect(panel, "Transform", TopLeft, new Vector2(0f, -115f), new Vector2(340f, 100f));
            var handler = UiKit.Add<InspectorTransformHandler>(rows);
            Player.SetField(handler, "_positionHandler", Vector3Row(rows, "Position", 0f, "Position relative to the parent", "Позиция относительно родителя"));
            Player.SetField(handler, "_rotationHandler", Vector3Row(rows, "Rotation", -32f, "Rotation relative to the parent, in degrees", "Поворот относительно родителя, в градусах"));
            Player.SetField(handler, "_scaleHandler", Vector3Row(rows, "Scale", -64f, "Scale relative to the parent", "Масштаб относительно родителя"));
        }

        private static Vector3InputHandler Vector3Row(Transform parent, string name, float y, string en, string ru)
        {
            RectTransform row = UiKit.Rect(parent, name, TopLeft, new Vector2(0f, y), new Vector2(340f, 30f));
            TextMeshProUGUI label = UiKit.Text(row, "Label", name, Left, new Vector2(10f, 0f), new Vector2(80f, 26f));
            // A text label takes no pointer events by default, and the tooltip handler below needs
            // them.
            label.raycastTarget = true;
            // The tooltip has an English and a Russian text under the "en" and "ru" keys.
            label.gameObject.AddComponent<LocalizationDictionaryTooltipHandler>().LocalizationDictionary = new LocalizationDictionary { ["en"] = en, ["ru"] = ru };
            var handler = UiKit.Add<Vector3InputHandler>(row);
            // The axis inputs start at 90, after the 80-wide label that starts at 10.
            Axes(handler, 90f);
            // The content type is set after Axes has created the inputs, so it has fields to apply
            // to.
            handler.SetContentType(TMP_InputField.ContentType.DecimalNumber);
            return handler;
        }

        /// <summary>X, Y (and Z for a Vector3InputHandler) inputs in a row from x on.</summary>
        private static void Axes(Component handler, float x)
        {
            // Any handler that is not a Vector2InputHandler gets three axes, so a
            // Vector3InputHandler, or any other type, is given X, Y and Z.
            string[] axes = handler is Vector2InputHandler ? new[] { "X", "Y" } : new[] { "X", "Y", "Z" };
            for (int i = 0; i < axes.Length; i++)
            {
                // The inputs are 74 wide and step 78 apart; from x = 90 they sit at 90, 168 and
                // 246, so the last one ends at 320.
                TMP_InputField input = UiKit.Input(handler.transform, axes[i], "", Left, new Vector2(x + 78f * i, 0f), new Vector2(74f, 26f));
                var field = input.gameObject.AddComponent<VectorComponentInputField>();
                Player.SetField(field, "_inputField", input);
                // The handler's field name is built from the axis letter, for example "X" gives
                // "_xInputField", so the handler needs one such field per axis.
                Player.SetField(handler, "_" + axes[i].ToLower() + "InputField", field);
            }
        }

        /// <summary>The delete button, shown while something is selected.</summary>
        private static void Actions(RectTransform panel)
        {
            RectTransform actions = UiKit.Rect(panel, "Actions", TopLeft, new Vector2(0f, -220f), new Vector2(340f, 60f));
            var handler = UiKit.Add<InspectorActionsHandler>(actions);
            RectTransform buttons = UiKit.Rect(actions, "Buttons", TopLeft, Vector2.zero, new Vector2(340f, 60f));
            _delete = UiKit.Button(buttons, "Delete", "Delete", TopLeft, new Vector2(10f, -15f), new Vector2(100f, 30f));
            // The handler is given the buttons' container as a whole, together with the delete
            // button and its label text.
            Player.SetField(handler, "_actionsComponent", buttons.gameObject);
            Player.SetField(handler, "_deleteObjectButton", _delete);
            // The true argument lets the label be found even when the button is inactive.
            Player.SetField(handler, "_deleteObjectText", _delete.GetComponentInChildren<TextMeshProUGUI>(true));
        }

        /// <summary>The panel template the manager copies for each component, with the field prefabs it instantiates.</summary>
        private static AttributeInspector WrapperRoot(RectTransform content, Transform prefabs)
        {
            // The template is 400 high: a 30-high header and a 370-high body starting at -30.
            RectTransform root = UiKit.Rect(content, "AttributeInspector", TopLeft, Vector2.zero, new Vector2(340f, 400f));
            // The template stays inactive, so it never shows as a panel itself, while the copies
            // made from it can be switched on.
            root.gameObject.SetActive(false);
            var inspector = UiKit.Add<AttributeInspector>(root);
            inspector.Header = UiKit.Rect(root, "Header", TopLeft, Vector2.zero, new Vector2(340f, 30f));
            UiKit.Image(inspector.Header, new Color(0.22f, 0.22f, 0.22f));
            // The header's tooltip text comes from the localisation key, not from a literal
            // string.
            Player.SetField(UiKit.Add<InspectorComponentHeaderTooltipHandler>(inspector.Header), "_tooltipLocalizationKey", "INSPECTOR_COMPONENT_TOOLTIP");
            inspector.WrapperName = UiKit.Text(inspector.Header, "WrapperName", "", Left, new Vector2(10f, 0f), new Vector2(320f, 26f));
            inspector.Body = UiKit.Rect(root, "Body", TopLeft, new Vector2(0f, -30f), new Vector2(340f, 370f));

            // Text and text-area fields use the same field type; they differ only in input height,
            // 26 against 80.
            TextPropertyField text = Field<TextPropertyField>(prefabs, "TextField");
            text.InputField = UiKit.Input(text.transform, "Input", "", Left, new Vector2(120f, 0f), new Vector2(190f, 26f));
            inspector.TextField = text.gameObject;
            TextPropertyField area = Field<TextPropertyField>(prefabs, "TextAreaField");
            area.InputField = UiKit.Input(area.transform, "Input", "", Left, new Vector2(120f, 0f), new Vector2(190f, 80f));
            inspector.TextAreaField = area.gameObject;
            inspector.RangeField = RangeField(prefabs);
            inspector.BoolField = BoolField(prefabs);
            EnumPropertyField enumField = Field<EnumPropertyField>(prefabs, "EnumField");
            enumField.Dropdown = UiKit.Dropdown(enumField.transform, "Dropdown", Left, new Vector2(120f, 0f), new Vector2(190f, 26f));
            inspector.EnumField = enumField.gameObject;
            inspector.ColorField = ColorField(prefabs);
            Vector2PropertyField vector2 = Field<Vector2PropertyField>(prefabs, "Vector2Field");
            // Assigning the handler inside the call both stores it on the field and passes it to
            // Axes. The handler is looked up on the prefab root, which is also where Field placed
            // the component.
            Axes(vector2.InputHandler = vector2.GetComponent<Vector2InputHandler>(), 120f);
            inspector.Vector2Field = vector2.gameObject;
            Vector3PropertyField vector3 = Field<Vector3PropertyField>(prefabs, "Vector3Field");
            // The three inputs start at 100 instead of 120 so that they fit: 100, 178 and 256,
            // ending at 330.
            Axes(vector3.InputHandler = vector3.GetComponent<Vector3InputHandler>(), 100f);
            inspector.Vector3Field = vector3.gameObject;
            inspector.ResourceField = ResourceField(prefabs);
            // The array field is given the inspector it belongs to, so that its elements can use
            // the same set of prefabs.
            inspector.ArrayField = ArrayField(prefabs, inspector);

            // The method button is not a property field, so it is built by hand and gets no
            // property name or tooltip.
            RectTransform method = UiKit.Rect(prefabs, "MethodButton", TopLeft, new Vector2(10f, -5f), RowSize);
            var methodButton = UiKit.Add<InspectorMethodButton>(method);
            methodButton.Button = UiKit.Button(method, "Button", "", Left, Vector2.zero, new Vector2(200f, 26f));
            methodButton.Label = methodButton.Button.GetComponentInChildren<TextMeshProUGUI>(true);
            inspector.MethodButton = method.gameObject;
            return inspector;
        }

        /// <summary>A field prefab: a row with the property's name on the left (its tooltip shows the name).</summary>
        private static T Field<T>(Transform prefabs, string name) where T : InspectorPropertyField
        {
            // All field prefabs are created under the inactive holder at the same offset, and so
            // are inactive templates.
            RectTransform row = UiKit.Rect(prefabs, name, TopLeft, new Vector2(10f, -5f), RowSize);
            var field = UiKit.Add<T>(row);
            field.PropertyName = UiKit.Text(row, "Name", "", Left, Vector2.zero, new Vector2(110f, 26f));
            // The name label must take pointer events for its tooltip handler, which also receives
            // the label itself.
            field.PropertyName.raycastTarget = true;
            var tooltip = field.PropertyName.gameObject.AddComponent<PropertyTooltipHandler>();
            Player.SetField(tooltip, "_propertyLabel", field.PropertyName);
            return field;
        }

        private static GameObject RangeField(Transform prefabs)
        {
            RangePropertyField range = Field<RangePropertyField>(prefabs, "RangeField");
            // The slider takes 120 to 240 and the input takes 250 to 310, so a value can be
            // dragged or typed.
            range.InputField = UiKit.Input(range.transform, "Input", "", Left, new Vector2(250f, 0f), new Vector2(60f, 26f));
            RectTransform rt = UiKit.Rect(range.transform, "Slider", Left, new Vector2(120f, 0f), new Vector2(120f, 20f));
            UiKit.Image(rt, Color.gray);
            range.Slider = UiKit.Add<CustomSlider>(rt);
            range.Slider.handleRect = UiKit.Rect(rt, "Handle", Left, Vector2.zero, new Vector2(20f, 20f));
            // The drag events are created fresh here for the slider built at runtime, one for the
            // start and one for the end of a drag.
            range.Slider.DragStarted = new Slider.SliderEvent();
            range.Slider.DragEnded = new Slider.SliderEvent();
            return range.gameObject;
        }

        private static GameObject BoolField(Transform prefabs)
        {
            BoolPropertyField field = Field<BoolPropertyField>(prefabs, "BoolField");
            // A null label gives a square button with no text, on which the marks below are shown.
            Button button = UiKit.Button(field.transform, "Toggle", null, Left, new Vector2(120f, 0f), new Vector2(26f, 26f));
            field.Toggle = button.gameObject.AddComponent<InspectorToggleButton>();
            Player.SetField(field.Toggle, "_checkmark", Mark(button.transform, "Checkmark"));
            // These are the same tri-state marks as the header flags, so a bool shared by a
            // multi-selection can show "differs".
            Player.SetField(field.Toggle, "_undefined", Mark(button.transform, "Undefined"));
            return field.gameObject;
        }

        private static GameObject ColorField(Transform prefabs)
        {
            ColorPropertyField field = Field<ColorPropertyField>(prefabs, "ColorField");
            field.Button = UiKit.Button(field.transform, "Swatch", null, Left, new Vector2(120f, 0f), new Vector2(190f, 26f));
            // The colour strip does not take clicks, so clicks land on the swatch button beneath
            // it.
            field.RgbImage = UiKit.Image(UiKit.Rect(field.Button.transform, "Rgb", Left, Vector2.zero, new Vector2(190f, 20f)), Color.white);
            field.RgbImage.raycastTarget = false;
            field.AlphaSlider = UiKit.Slider(field.Button.transform, "Alpha", new Vector2(0f, 0f), Vector2.zero, new Vector2(190f, 6f));
            // The alpha bar only shows the current alpha along the swatch's bottom edge; the
            // picker's own alpha slider changes it.
            field.AlphaSlider.interactable = false;
            return field.gameObject;
        }

        /// <summary>The resource's name (a click opens the resource window), a pick and a clear button.</summary>
        private static GameObject ResourceField(Transform prefabs)
        {
            ResourcePropertyField field = Field<ResourcePropertyField>(prefabs, "ResourceField");
            field.Button = UiKit.Button(field.transform, "Value", "", Left, new Vector2(120f, 0f), new Vector2(130f, 26f));
            // The button's label text is given to the field, so the field can write the resource's
            // name on it.
            Player.SetField(field, "_text", field.Button.GetComponentInChildren<TextMeshProUGUI>(true));
            field.TooltipHandler = field.Button.gameObject.AddComponent<TooltipHandler>();
            // The Pick and Clear icons are 26 wide at 255 and 285, so Clear ends at 311, just past
            // the 310 where other fields' controls end.
            foreach (var (name, mode, x) in new[] { ("Pick", ResourceButtonMode.Select, 255f), ("Clear", ResourceButtonMode.Delete, 285f) })
            {
                RectTransform rt = UiKit.Rect(field.transform, name, Left, new Vector2(x, 0f), new Vector2(26f, 26f));
                UiKit.Image(rt, Color.white, UiKit.Blank(name.ToLower()));
                var button = UiKit.Add<ResourceSelectionButton>(rt);
                // Each icon button knows its field and, through its mode, whether it picks a
                // resource or clears it.
                button.BoundProperty = field;
                button.resourceButtonMode = mode;
            }
            return field.gameObject;
        }

        /// <summary>An array: expander, add button, the elements' container, and the remove button each element gets a copy of.</summary>
        private static GameObject ArrayField(Transform prefabs, AttributeInspector inspector)
        {
            ArrayPropertyField field = Field<ArrayPropertyField>(prefabs, "ArrayField");
            Player.SetField(field, "_attributeInspector", inspector);
            // The final true is passed for the toggle's starting state, and the "..." label starts
            // hidden to match it.
            Toggle expand = UiKit.Toggle(field.transform, "Expander", null, Left, new Vector2(120f, 0f), new Vector2(26f, 26f), true);
            var expander = expand.gameObject.AddComponent<ArrayPropertyExpander>();
            GameObject collapsed = UiKit.Text(field.transform, "Collapsed", "...", Left, new Vector2(150f, 0f), new Vector2(100f, 26f)).gameObject;
            collapsed.SetActive(false);
            Player.SetField(expander, "Collapsed", collapsed);
            Player.SetField(expander, "ArrayPropertyField", field);
            // The expander's handler is added through PersistentCall by its method name rather
            // than through onValueChanged.AddListener.
            PersistentCall.Add(expand, expander, nameof(ArrayPropertyExpander.OnValueChanged));
            Player.SetField(field, "_plusButton", UiKit.Button(field.transform, "Plus", "+", Left, new Vector2(284f, 0f), new Vector2(26f, 26f)));
            // Elements are placed in a 310 by 120 container below the header row, 30 down.
            RectTransform container = UiKit.Rect(field.transform, "Container", TopLeft, new Vector2(10f, -30f), new Vector2(310f, 120f));
            field.ArrayContainer = UiKit.Add<Selectable>(container);
            // The minus button is anchored to the right edge at -40. It stays an inactive
            // template; the field copies it for each element.
            Button minus = UiKit.Button(field.transform, "Minus", "-", new Vector2(1f, 0.5f), new Vector2(-40f, 0f), new Vector2(26f, 26f));
            var arrayMinus = minus.gameObject.AddComponent<ArrayMinusButton>();
            Player.SetField(arrayMinus, "_field", field);
            // As with the expander, the click is registered through PersistentCall by method name.
            PersistentCall.Add(minus, arrayMinus, nameof(ArrayMinusButton.OnClick));
            minus.gameObject.SetActive(false);
            Player.SetField(field, "_minusButton", minus);
            return field.gameObject;
        }

        private static RectTransform Window(Transform parent, string name, string title, Vector2 pos, Vector2 size)
        {
            RectTransform window = UiKit.Rect(parent, name, Centre, pos, size);
            UiKit.Image(window, new Color(0.25f, 0.25f, 0.25f));
            // The title is 50 narrower than the window, leaving room for the close button, for
            // example 300 - 50 = 250.
            TextMeshProUGUI titleText = UiKit.Text(window, "Title", title, TopLeft, new Vector2(10f, -5f), new Vector2(size.x - 50f, 26f));
            titleText.raycastTarget = true;
            // The title is the window's drag handle, which is why it takes pointer events.
            titleText.gameObject.AddComponent<DraggableWindowBorder>();
            return window;
        }

        /// <summary>The colour picker: a slider per channel (hue in degrees) and the chosen colour's swatch.</summary>
        private static void ColorPickerWindow(Transform parent)
        {
            // Both windows open at the same point, 300 left of the canvas centre.
            RectTransform rt = Window(parent, "ColorPickerWindow", "Colour", new Vector2(-300f, 0f), new Vector2(300f, 300f));
            var window = UiKit.Add<ColorPickerWindow>(rt);
            UiKit.Button(rt, "Close", "x", Vector2.one, new Vector2(-5f, -5f), new Vector2(26f, 26f)).onClick.AddListener(window.HideWindow);
            RectTransform picker = UiKit.Rect(rt, "ColorPicker", TopLeft, new Vector2(0f, -40f), new Vector2(300f, 220f));
            window.ColorPicker = UiKit.Add<ColorPicker>(picker);
            // The array is passed in this order, so index 3 is Alpha and index 4 is Hue.
            var sliders = new Slider[7];
            string[] names = { "Red", "Green", "Blue", "Alpha", "Hue", "Saturation", "Value" };
            for (int i = 0; i < sliders.Length; i++)
            {
                UiKit.Text(picker, names[i] + "Label", names[i], TopLeft, new Vector2(10f, -30f * i), new Vector2(80f, 24f));
                // The rows step down by 30, from 0 to -180, inside the 220-high picker. Hue runs
                // from 0 to 360 and every other channel from 0 to 1.
                sliders[i] = UiKit.Slider(picker, names[i], TopLeft, new Vector2(90f, -30f * i), new Vector2(190f, 20f), 0f, i == 4 ? 360f : 1f);
            }
            Player.SetField(window.ColorPicker, "_sliders", sliders);
            RectTransform swatch = UiKit.Rect(rt, "Selected", new Vector2(0f, 0f), new Vector2(10f, 10f), new Vector2(280f, 30f));
            var selected = UiKit.Add<SelectedColorController>(swatch);
            // The swatch image is built on the same object as its controller, at the window's
            // bottom-left corner.
            Player.SetField(selected, "colorImage", UiKit.Image(swatch, Color.white));
            // The swatch is given the Alpha slider, index 3 in the order above.
            Player.SetField(selected, "slider", sliders[3]);
        }

        /// <summary>The resource picker: a filter, the list with the item template, the not-found message and the refresh notice.</summary>
        private static void ResourceWindow(Transform parent)
        {
            RectTransform rt = Window(parent, "ResourceWindow", "Resources", new Vector2(-300f, 0f), new Vector2(320f, 420f));
            var window = UiKit.Add<ResourceWindow>(rt);
            UiKit.Button(rt, "Close", "x", Vector2.one, new Vector2(-5f, -5f), new Vector2(26f, 26f)).onClick.AddListener(window.HideWindow);
            window.filterInputField = UiKit.Input(rt, "Filter", "", TopLeft, new Vector2(10f, -35f), new Vector2(300f, 26f));
            // The list is 280 wide at x = 10, and the 20-wide scrollbar follows at 290, so
            // together they end at 310.
            ScrollRect list = UiKit.Scroll(rt, "List", TopLeft, new Vector2(10f, -70f), new Vector2(280f, 300f));
            RectTransform bar = UiKit.Rect(rt, "Scrollbar", TopLeft, new Vector2(290f, -70f), new Vector2(20f, 300f));
            UiKit.Image(bar, Color.gray);
            // One scrollbar serves both as the list's vertical bar and as the window's Scroll
            // reference.
            window.Scroll = list.verticalScrollbar = UiKit.Add<Scrollbar>(bar);
            // The item template is built inside the list content, so its copies belong to the same
            // list.
            window.ToggleButton = ResourceItem(list.content);
            // The "Nothing found" message takes the list's top spot and stays hidden until it is
            // shown in place of the items.
            window.ResourcesNotFoundMessage = UiKit.Text(rt, "NotFound", "Nothing found", TopLeft, new Vector2(10f, -75f), new Vector2(280f, 26f)).gameObject;
            window.ResourcesNotFoundMessage.SetActive(false);

            Button refresh = UiKit.Button(rt, "RefreshNotice", "The library has changed: refresh", new Vector2(0f, 0f), new Vector2(10f, 10f), new Vector2(300f, 30f));
            // This component is also kept in a static field, so that Join can give it the library
            // manager.
            _refreshNotice = refresh.gameObject.AddComponent<LibraryRefreshNotification>();
            refresh.onClick.AddListener(_refreshNotice.RefreshLibrary);
            // The notice starts hidden and sits at the window's bottom-left, under the list.
            refresh.gameObject.SetActive(false);
            window.LibraryRefreshNotification = _refreshNotice;
        }

        private static ResourceToggleButton ResourceItem(RectTransform content)
        {
            // Each item is 280 by 40, the width of the list.
            Toggle toggle = UiKit.Toggle(content, "ResourceToggleButton", null, TopLeft, Vector2.zero, new Vector2(280f, 40f));
            var item = toggle.gameObject.AddComponent<ResourceToggleButton>();
            item.Toggle = toggle;
            // The preview is 32 by 32 at x = 4, and the name starts at 44 and is 230 wide, ending
            // at 274.
            item.Image = UiKit.Image(UiKit.Rect(toggle.transform, "Preview", Left, new Vector2(4f, 0f), new Vector2(32f, 32f)), Color.white);
            item.Image.raycastTarget = false;
            item.Text = UiKit.Text(toggle.transform, "Name", "", Left, new Vector2(44f, 0f), new Vector2(230f, 32f));
            // Separate sprites for text, audio and video resources are provided, all blanks named
            // after their kind.
            Player.SetField(item, "TextIcon", UiKit.Blank("text-resource"));
            Player.SetField(item, "AudioIcon", UiKit.Blank("audio-resource"));
            Player.SetField(item, "VideoIcon", UiKit.Blank("video-resource"));
            toggle.gameObject.AddComponent<ResourceButtonTooltip>();
            // The template is inactive, so it never appears as a list entry itself.
            toggle.gameObject.SetActive(false);
            return item;
        }
    }
}
