using System.IO;
using Evvavo;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class JobsInspector : EditorSession
    {
        public JobsInspector(ServerFixture server) : base(server) { }

        [Fact]
        public void Explore()
        {
            Act("click 1160 393");
            var f = UnityEngine.Object.FindObjectOfType<ColorPropertyField>();
            f.Button.onClick.AddListener(() => UnityEngine.Debug.Log("CLICKED"));
            UnityEngine.Debug.Log("interactable " + f.Button.IsInteractable() + " active " + f.Button.IsActive());
            var r = new System.Collections.Generic.List<RaycastResult>();
            Act("hover \"Colour [ColorField]/Swatch\"");
            UnityEngine.Debug.Log("selected " + EventSystem.current.currentSelectedGameObject);
            Act("click \"Colour [ColorField]/Swatch\"");
            UnityEngine.Debug.Log("selected " + EventSystem.current.currentSelectedGameObject);
            Act("click \"Glossy [BoolField]/Toggle\"");
            UnityEngine.Debug.Log("selected " + EventSystem.current.currentSelectedGameObject);
            File.WriteAllText("/tmp/insp/dump0.txt", Output + "\n=====\n" + Dump());
        }
    }
}
