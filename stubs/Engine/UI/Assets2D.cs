// Stand-in for the Unity engine: the 2D asset type Sprite, the OS cursor, Animator triggers, TextEditor and the clipboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Sprite
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot and pixelsPerUnit are ignored here, unlike Unity, which keeps them on the
        /// sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }


    public enum SpriteAlignment { Center, TopLeft, TopCenter, TopRight, LeftCenter, RightCenter, BottomLeft, BottomCenter, BottomRight, Custom }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D Current;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => Current = texture;

        internal static void Dump(System.IO.TextWriter w)
            => w.WriteLine("cursor: " + (Current != null ? Current.name : "default"));
    }

    public class Animator : Behaviour
    {
        internal readonly List<int> Triggers = new List<int>();
        /// <summary>
        /// Unlike Unity's StringToHash, this hash can differ between runs where string hashing is
        /// randomized.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetTrigger(int id) => Triggers.Add(id);
    }

    /// <summary>The text editing state of an IMGUI field; here only copy and paste through the clipboard.</summary>
    public class TextEditor
    {
        public string text = "";
        public int cursorIndex, selectIndex;
        public bool isPasswordField;

        public string SelectedText => cursorIndex == selectIndex ? "" : text.Substring(Mathf.Min(cursorIndex, selectIndex), Mathf.Abs(cursorIndex - selectIndex));
        public void SelectAll() { selectIndex = 0; cursorIndex = text.Length; }

        public bool Paste()
        {
            string paste = GUIUtility.systemCopyBuffer;
            if (string.IsNullOrEmpty(paste)) return false;
            int from = Mathf.Min(cursorIndex, selectIndex);
            text = text.Remove(from, Mathf.Abs(cursorIndex - selectIndex)).Insert(from, paste);
            cursorIndex = selectIndex = from + paste.Length;
            return true;
        }
    }

    public static class GUIUtility
    {
        /// <summary>The system clipboard, kept in the process.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
