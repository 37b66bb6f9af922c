using System.IO;
using Evvavo.Start;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Start
    {
        [Fact]
        public void StartTakesTypedActionsAndDumps()
        {
            Player.Reset();
            // No history or unsaved changes left by other tests: quitting with changes asks first.
            Evvavo.DesktopEditor.Commands.CommandsManager.Clear();
            Evvavo.ProjectData.ObjectsAreChanged = false;
            var output = new StringWriter();
            Player.Out = output;
            try
            {
                Player.Start(EditorScene.Name, EditorScene.Build);
                Player.Run(new StringReader("key LeftControl Z\nframe 3\nbogus\ndump\nquit\nframe 5"));
            }
            finally
            {
                Player.Out = System.Console.Out;
            }
            string text = output.ToString();
            Assert.Contains("unknown action: bogus", text);
            Assert.Contains("--- dump: frame 5, scene DesktopEditor", text);
            Assert.DoesNotContain("> frame 5", text);
        }
    }
}
