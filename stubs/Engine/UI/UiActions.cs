// Stand-in for the Unity engine: the host actions on the UI (click, hover, leave, type, choose, toggle, slide, drag, scroll a UI object), done with the mouse and keyboard as a person would.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class UiActions
    {
        internal static void Register()
        {
            var a = Player.Actions;
            a["click"] = w =>
            {
                if (w.Length == 2 && IsNumber(w[0])) { PointAt(w); Click(); }
                else if (Find("click", w[0]) is GameObject go) Click(go);
            };
            a["hover"] = w => { if (Find("hover", w[0]) is GameObject go) { PointAt(go); Player.Frame(); } };
            a["leave"] = w => { if (Find("leave", w[0]) != null) { EventSystem.Pointed = null; EventSystem.PointedAt = Input.mousePosition; Player.Frame(); } };
            a["type"] = Type;
            a["choose"] = Choose;
            a["toggle"] = w =>
            {
                var toggle = Find<Toggle>("toggle", w[0]);
                if (toggle == null) return;
                if (w.Length > 1 && toggle.isOn == bool.Parse(w[1])) Player.Frame();
                else Click(toggle.gameObject);
            };
            a["slide"] = Slide;
            a["drag"] = Drag;
            Action<string[]> wheel = a["scroll"];
            a["scroll"] = w =>
            {
                if (w.Length < 2) { wheel(w); return; }
                if (!(Find("scroll", w[0]) is GameObject go)) return;
                PointAt(go);
                Input.Scroll(F(w[1]));
                Player.Frame();
            };
            Player.Dumping += w =>
            {
                Cursor.Dump(w);
                GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
                if (selected != null) w.WriteLine("ui selected: " + selected.transform.GetPath());
            };
        }

        private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        private static bool IsNumber(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        /// <summary>The one active object named by its path from the root (/Canvas/Toolbar/Save), by the end of its path, or by its name.</summary>
        private static GameObject Find(string action, string spec)
        {
            var found = GameObject.All.Where(g => g.activeInHierarchy)
                .Where(g => spec.StartsWith("/") ? g.transform.GetPath() == spec : g.transform.GetPath().EndsWith("/" + spec)).ToList();
            if (found.Count == 1) return found[0];
            Player.Out.WriteLine(found.Count == 0 ? $"{action}: no active object {spec}"
                : $"{action}: {found.Count} objects match {spec}: " + string.Join(", ", found.Select(g => g.transform.GetPath())));
            return null;
        }

        private static T Find<T>(string action, string spec) where T : Component
        {
            GameObject go = Find(action, spec);
            if (go == null) return null;
            T c = go.GetComponent<T>() ?? go.GetComponentInChildren<T>();
            if (c == null) Player.Out.WriteLine($"{action}: {spec} has no {typeof(T).Name}");
            return c;
        }

        /// <summary>An event system to take the pointer, made as a scene holds one if there is none at all.</summary>
        private static void EnsureEventSystem()
        {
            if (Object.FindObjectsOfType<EventSystem>(true).Length > 0) return;
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            Player.Frame();
        }

        private static Vector2 Center(GameObject go)
            => go.transform is RectTransform rt && go.GetComponentInParent<Canvas>() != null ? UIScreen.Of(rt).center : (Vector2)Input.mousePosition;

        /// <summary>Puts the pointer on the object: the mouse goes to its middle and the UI ray cast finds it there.</summary>
        private static void PointAt(GameObject go, Vector2? at = null)
        {
            EnsureEventSystem();
            Vector2 p = at ?? Center(go);
            EventSystem.Pointed = go;
            EventSystem.PointedAt = p;
            Input.MoveMouse(p);
        }

        private static void PointAt(string[] xy)
        {
            EnsureEventSystem();
            EventSystem.PointedAt = null;
            Input.MoveMouse(new Vector2(F(xy[0]), F(xy[1])));
        }

        /// <summary>Hover, press and release the left button, a frame each.</summary>
        private static void Click(GameObject go)
        {
            var selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable()) Player.Out.WriteLine($"click: {go.name} is not interactable");
            PointAt(go);
            Click();
        }

        private static void Click()
        {
            Player.Frame();
            Input.SetKey(KeyCode.Mouse0, true);
            Player.Frame();
            Input.SetKey(KeyCode.Mouse0, false);
            Player.Frame();
        }

        private static void Type(string[] w)
        {
            var field = Find<TMP_InputField>("type", w[0]);
            if (field == null) return;
            if (!field.isFocused) Click(field.gameObject);
            if (!field.isFocused) { Player.Out.WriteLine($"type: {w[0]} does not take the focus"); return; }
            string text = w.Length > 1 ? w[1] : "";
            Input.AddText(text.Length == 0 ? "\b" : text);
            Player.Frame();
            Input.SetKey(KeyCode.Return, true);
            Player.Frame();
            Input.SetKey(KeyCode.Return, false);
        }

        private static void Choose(string[] w)
        {
            var dropdown = Find<TMP_Dropdown>("choose", w[0]);
            if (dropdown == null) return;
            int index = int.TryParse(w[1], out int n) ? n : dropdown.options.FindIndex(o => o.text == w[1]);
            if (index < 0 || index >= dropdown.options.Count) { Player.Out.WriteLine($"choose: {w[0]} has no option {w[1]}"); return; }
            Click(dropdown.gameObject);
            if (!dropdown.IsExpanded) { Player.Out.WriteLine($"choose: {w[0]} did not open"); return; }
            Click(dropdown.List.GetComponentsInChildren<TMP_Dropdown.DropdownItem>()[index].gameObject);
        }

        /// <summary>Drags the slider's handle from its value to the new one.</summary>
        private static void Slide(string[] w)
        {
            var slider = Find<Slider>("slide", w[0]);
            if (slider == null) return;
            Rect r = UIScreen.Of(slider.ClickRect);
            if (r.width <= 0f || r.height <= 0f) { Player.Out.WriteLine($"slide: {w[0]} has no size on screen"); return; }
            Func<float, Vector2> at = n => new Vector2(r.xMin + n * r.width, r.center.y);
            float target = Mathf.InverseLerp(slider.minValue, slider.maxValue, F(w[1]));
            Drag(slider.gameObject, at(slider.normalizedValue), slider.gameObject, at(target));
        }

        private static void Drag(string[] w)
        {
            int to = Array.FindIndex(w, s => s.Equals("to", StringComparison.OrdinalIgnoreCase));
            if (to < 1) { Player.Out.WriteLine("drag: expected drag PATH|X Y to PATH|X Y"); return; }
            GameObject from = null, into = null;
            Vector2 fromAt, intoAt;
            if (!End(w.Take(to).ToArray(), ref from, out fromAt) || !End(w.Skip(to + 1).ToArray(), ref into, out intoAt)) return;
            Drag(from, fromAt, into, intoAt);
        }

        private static bool End(string[] spec, ref GameObject go, out Vector2 at)
        {
            at = default;
            if (spec.Length == 2) { at = new Vector2(F(spec[0]), F(spec[1])); return true; }
            go = Find("drag", spec[0]);
            if (go != null) at = Center(go);
            return go != null;
        }

        /// <summary>Press on one end, move to the other, release: the input module begins, drags, drops and ends.</summary>
        private static void Drag(GameObject from, Vector2 fromAt, GameObject into, Vector2 intoAt)
        {
            PointTo(from, fromAt);
            Player.Frame();
            Input.SetKey(KeyCode.Mouse0, true);
            Player.Frame();
            PointTo(into, intoAt);
            Player.Frame();
            Input.SetKey(KeyCode.Mouse0, false);
            Player.Frame();
        }

        private static void PointTo(GameObject go, Vector2 at)
        {
            if (go != null) PointAt(go, at);
            else PointAt(new[] { at.x.ToString(CultureInfo.InvariantCulture), at.y.ToString(CultureInfo.InvariantCulture) });
        }
    }
}
