// The start: small builders for the UI objects the editor's scene holds (what a scene file would describe).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Start
{
    /// <summary>
    /// Every builder parents with worldPositionStays false, so the given anchors, positions and
    /// sizes are used as local values.
    /// </summary>
    public static class UiKit
    {
        /// <summary>A root canvas, created inactive so that its components wake once their fields are filled.</summary>
        public static Canvas Canvas(string name, int sortingOrder = 0)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Deactivated before any component is added; the caller must call SetActive(true), as
            // Toolbar.Build does.
            go.SetActive(false);
            var canvas = go.AddComponent<Canvas>();
            canvas.sortingOrder = sortingOrder;
            return canvas;
        }

        /// <summary>A rectangle in its parent: anchored at (ax, ay) of the parent (0..1), at pos, of size.</summary>
        public static RectTransform Rect(Transform parent, string name, Vector2 anchor, Vector2 pos, Vector2 size)
        {
            // The cast holds because the object is created with a RectTransform in place of a
            // plain Transform.
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rt.SetParent(parent, false);
            rt.anchorMin = rt.anchorMax = anchor;
            // Anchor and pivot are the same point, so pos offsets the rectangle's corner from the
            // parent's matching corner: anchor (0, 1) with pos (10, -5) puts its top-left 10 right
            // of and 5 below the parent's top-left.
            rt.pivot = anchor;
            // With both anchors at one point, sizeDelta is the rectangle's actual width and
            // height.
            rt.sizeDelta = size;
            rt.anchoredPosition = pos;
            return rt;
        }

        /// <summary>A rectangle that fills its parent.</summary>
        public static RectTransform Fill(Transform parent, string name)
        {
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            // Anchors at the parent's corners with zero sizeDelta and the default zero position
            // make the rectangle exactly match the parent.
            rt.sizeDelta = Vector2.zero;
            return rt;
        }

        /// <summary>A blank placeholder sprite for missing art, named after what it stands for.</summary>
        public static Sprite Blank(string name)
        {
            // A 1 by 1 texture shown whole, pivoted at its bottom-left; texture and sprite share
            // the name so each placeholder can be told apart.
            var sprite = Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        public static T Add<T>(RectTransform rt) where T : Component => rt.gameObject.AddComponent<T>();

        public static Image Image(RectTransform rt, Color color, Sprite sprite = null)
        {
            var image = Add<Image>(rt);
            image.color = color;
            // A null sprite leaves the image as a plain rectangle of the given colour.
            image.sprite = sprite;
            return image;
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text, Vector2 anchor, Vector2 pos, Vector2 size, float fontSize = 14f)
        {
            var label = Add<TextMeshProUGUI>(Rect(parent, name, anchor, pos, size));
            label.text = text;
            label.fontSize = fontSize;
            // Labels ignore raycasts so they never take clicks meant for the button or field
            // beneath them.
            label.raycastTarget = false;
            return label;
        }

        public static TextMeshProUGUI Label(RectTransform parent, string text, float fontSize = 14f)
        {
            var label = Add<TextMeshProUGUI>(Fill(parent, "Text"));
            label.text = text;
            label.fontSize = fontSize;
            label.raycastTarget = false;
            return label;
        }

        public static Button Button(Transform parent, string name, string text, Vector2 anchor, Vector2 pos, Vector2 size)
        {
            RectTransform rt = Rect(parent, name, anchor, pos, size);
            var button = Add<Button>(rt);
            // Setting image also makes it the button's target graphic, the one its colour
            // transitions tint.
            button.image = Image(rt, Color.white);
            // A null text leaves the button without a label child, and then no TMP_Text can be
            // found under it.
            if (text != null) Label(rt, text);
            return button;
        }

        public static Toggle Toggle(Transform parent, string name, string text, Vector2 anchor, Vector2 pos, Vector2 size, bool isOn = false)
        {
            RectTransform rt = Rect(parent, name, anchor, pos, size);
            var toggle = Add<Toggle>(rt);
            toggle.image = Image(rt, Color.white);
            // Sets the start value without firing onValueChanged, so listeners added later do not
            // see a change.
            toggle.SetIsOnWithoutNotify(isOn);
            if (text != null) Label(rt, text);
            return toggle;
        }

        public static TMP_InputField Input(Transform parent, string name, string text, Vector2 anchor, Vector2 pos, Vector2 size)
        {
            RectTransform rt = Rect(parent, name, anchor, pos, size);
            var input = Add<TMP_InputField>(rt);
            input.image = Image(rt, Color.white);
            input.textComponent = Label(rt, "");
            // A null text becomes an empty string before it reaches the field.
            input.SetTextWithoutNotify(text ?? "");
            Add<InputFieldHandler>(rt);
            return input;
        }

        public static Slider Slider(Transform parent, string name, Vector2 anchor, Vector2 pos, Vector2 size, float min = 0f, float max = 1f)
        {
            RectTransform rt = Rect(parent, name, anchor, pos, size);
            Image(rt, Color.gray);
            var slider = Add<Slider>(rt);
            slider.minValue = min;
            slider.maxValue = max;
            // The handle is a square as tall as the slider, anchored at its middle-left: a 200 by
            // 20 slider gets a 20 by 20 handle.
            slider.handleRect = Rect(rt, "Handle", new Vector2(0f, 0.5f), Vector2.zero, new Vector2(size.y, size.y));
            return slider;
        }

        /// <summary>A dropdown with the template it builds its list from: a list with one toggle item and its text.</summary>
        public static TMP_Dropdown Dropdown(Transform parent, string name, Vector2 anchor, Vector2 pos, Vector2 size, params string[] options)
        {
            RectTransform rt = Rect(parent, name, anchor, pos, size);
            var dropdown = Add<TMP_Dropdown>(rt);
            dropdown.image = Image(rt, Color.white);
            dropdown.captionText = Label(rt, "");
            // The template is anchored at the dropdown's bottom-left with a top-left pivot, so the
            // list opens below it, four rows tall: a 160 by 30 dropdown gets a 160 by 120 list.
            RectTransform template = Rect(rt, "Template", new Vector2(0f, 0f), Vector2.zero, new Vector2(size.x, size.y * 4f));
            template.pivot = new Vector2(0f, 1f);
            Image(template, Color.white);
            // The single item row is as large as the dropdown and sits at the template's top-left;
            // the dropdown copies it for every option.
            RectTransform item = Rect(template, "Item", new Vector2(0f, 1f), Vector2.zero, size);
            Add<Toggle>(item);
            dropdown.itemText = Label(item, "");
            dropdown.template = template;
            // The template stays hidden; the dropdown shows copies of it when opened.
            template.gameObject.SetActive(false);
            dropdown.AddOptions(new System.Collections.Generic.List<string>(options));
            return dropdown;
        }

        /// <summary>A scroll view: a viewport over a content rectangle that grows downwards from the top.</summary>
        public static ScrollRect Scroll(Transform parent, string name, Vector2 anchor, Vector2 pos, Vector2 size)
        {
            RectTransform rt = Rect(parent, name, anchor, pos, size);
            Image(rt, new Color(0.2f, 0.2f, 0.2f));
            var scroll = Add<ScrollRect>(rt);
            scroll.viewport = Fill(rt, "Viewport");
            // Content starts the same size as the view and, anchored and pivoted at the top-left,
            // grows downwards when made taller.
            scroll.content = Rect(scroll.viewport, "Content", new Vector2(0f, 1f), Vector2.zero, new Vector2(size.x, size.y));
            scroll.content.pivot = new Vector2(0f, 1f);
            // Only vertical scrolling is enabled.
            scroll.horizontal = false;
            return scroll;
        }
    }
}
