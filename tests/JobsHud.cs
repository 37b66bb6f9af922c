/*
 * Drives the running editor through text commands given to Act and reads its state back through
 * Dump, a text tree of the UI, to check tooltips, cursors, keyboard navigation, the status bar and
 * error popup, the multiplayer lobby and the Russian localisation. Each test runs in the editor
 * session that the EditorSession base provides over the shared server fixture. The lobby test
 * starts a second editor with Client and sends it commands on its standard input with Type. Until
 * then advances frames of both editors in turn until a condition holds, because neither moves on
 * by itself between commands. Tests that change shared state, such as the language or the spawned
 * client, undo it in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Evvavo;
using Evvavo.UI;
using IngameDebugConsole;
using Newtonsoft.Json.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Debug = UnityEngine.Debug;

namespace Tests
{
    /// <summary>The heads-up part's jobs: cursors and tooltips (20), window keys (21), status bar and errors (25),
    /// multiplayer (26), languages (29).</summary>
    public class JobsHud : EditorSession
    {
        public JobsHud(ServerFixture server) : base(server) { }

        [Fact]
        public void HoveredButtonShowsItsTooltipAndTheCursorFollowsTheTool()
        {
            // The tooltip is expected only after the pointer has rested on the button, so the 1.2
            // s wait must run past that delay before the dump is read.
            Act("hover MultiplayerButton", "wait 1.2");
            Assert.Contains("Text  \"Host or join a multiplayer session\"", Dump());
            Assert.Contains("cursor: Pointer", Dump());
            // Leaving the button, moving onto the scene and pressing Q changes the tool, so the
            // cursor over the scene becomes Grab and the tooltip is gone.
            Act("leave MultiplayerButton", "mouse 960 500", "key Q");
            Assert.Contains("cursor: Grab", Dump());
            Assert.DoesNotContain("Host or join", Dump());
            Act("hover Toolbar/Bar/Move");
            Assert.Contains("cursor: Default", Dump());
            // After W, the cursor left over the scene is expected to stay Default.
            Act("leave Toolbar/Bar/Move", "key W");
            Assert.Contains("cursor: Default", Dump());
            Act("hover CameraProjectionTool");
            Assert.Contains("cursor: Pointer", Dump());
            // 960 487 is the scene point that JobsInspector calls Lamp; selecting it fills the
            // inspector, whose header and Position label then give their own tooltips.
            Act("leave CameraProjectionTool", "click 960 487", "hover AttributeInspector(Clone)/Header", "wait 1.2");
            Assert.Contains("Text  \"A component of the selected objects", Dump());
            Act("leave AttributeInspector(Clone)/Header", "hover Transform/Position/Label", "wait 1.2");
            Assert.Contains("Text  \"Position relative to the parent\"", Dump());
            // A library item shows its full name in a label only after the hover delay, and the
            // cursor over it is Grab.
            Act("hover Library/Scroll/Viewport/Content/Cube", "wait 1.1");
            Assert.Contains("cursor: Grab", Dump());
            Assert.Contains("Background\n        Text  \"Cube\"", Dump());
            // The label's object is switched off and on between two hovers, so the next hover has
            // to work on a label that has been disabled and enabled again.
            GameObject label = UnityEngine.Object.FindObjectOfType<FullNameLabel>().gameObject;
            label.SetActive(false);
            label.SetActive(true);
            // Two frames into the hover on Brick is too soon for the name label; only after the
            // further 1.1 s of waiting does it show.
            Act("leave Library/Scroll/Viewport/Content/Cube", "click Tabs/Resources", "wait 1", "hover Resources/Scroll/Viewport/Content/Brick", "frame 2");
            Assert.DoesNotContain("Background\n        Text  \"Brick\"", Dump());
            Act("wait 1.1");
            Assert.Contains("cursor: Grab", Dump());
            Assert.Contains("Background\n        Text  \"Brick\"", Dump());
        }

        [Fact]
        public void TabMovesThroughTheWindowsButtonsSpaceAndEscapeClose()
        {
            // Once focus is in HostAddress, one Tab moves the UI selection to Connect.
            Act("click MultiplayerButton", "click HostAddress", "key Tab");
            Assert.Contains("ui selected: /MultiplayerCanvas/Multiplayer/Connect", Dump());
            // From Connect, two Tabs forward and one Shift+Tab back land one step after Connect,
            // and that step is expected to be Host.
            Act("key Tab", "key Tab", "key LeftShift Tab");
            Assert.Contains("ui selected: /MultiplayerCanvas/Multiplayer/Host", Dump());
            // Tab from Host and Space press the next button in order, and the multiplayer window
            // is expected to close.
            Act("key Tab", "key Space");
            Assert.DoesNotContain("Multiplayer session", Dump());
            Act("click 960 487", "click \"LightColour [ColorField]/Swatch\"");
            Assert.Contains("ColorPickerWindow\n", Dump());
            // Escape closes the colour picker opened from the lamp's colour swatch.
            Act("key Escape");
            Assert.DoesNotContain("ColorPickerWindow\n", Dump());
            // The picker is dragged by its title to a fixed place so that the point clicked next
            // falls on its Close button, which must then be the selected UI element.
            Act("click \"LightColour [ColorField]/Swatch\"", "drag ColorPickerWindow/Title to 645 372", "click 792 372");
            Assert.Contains("ui selected: /Editor/DesktopEditorUI/InspectorWindows/ColorPickerWindow/Close", Dump());
        }

        [Fact]
        public void StatusMessageLastsFiveSecondsAndAnErrorOpensTheFilteredConsole()
        {
            // Ctrl+A selects every object and Ctrl+C copies them; the status bar then shows the
            // copy message.
            Act("key LeftControl A", "key LeftControl C");
            Assert.Contains("StatusBar\n", Dump());
            Assert.Contains("Text  \"Copied\"", Dump());
            // The message is still there at 4.5 s and gone at 5.1 s, which brackets a five-second
            // lifetime.
            Act("wait 4.5");
            Assert.Contains("Text  \"Copied\"", Dump());
            Act("wait 0.6");
            Assert.DoesNotContain("Copied", Dump());
            // The duplicate message is read 2.5 s after it appeared and 5.5 s after the second
            // copy, so a newer message has to get its own five seconds.
            Act("key LeftControl C", "wait 3", "key LeftControl D", "wait 2.5");
            Assert.Contains("Text  \"Duplicated\"", Dump());

            // Errors logged by earlier tests stay counted, so the expected counts are taken
            // relative to the current number.
            int errors = UnityEngine.Object.FindObjectOfType<DebugLogManager>().ErrorEntryCount;
            // A plain log line is written next to the error; the console opened from the badge
            // must show the error and leave this line out.
            Debug.Log("Saving the scene");
            Debug.LogError("The server refused the scene");
            Act("wait 0.5");
            Assert.Contains("Message  \"Errors occurred. Click to see them\"", Dump());
            // After 4.5 s in all, the popup's message is gone, yet the badge still counts the new
            // error.
            Act("wait 4");
            Assert.DoesNotContain("Errors occurred", Dump());
            Assert.Contains($"Count  \"{errors + 1}\"", Dump());
            Act("click ErrorPopup/Badge");
            string console = Dump();
            // Entries and errors have the same count because the console opened from the badge
            // lists errors only.
            Assert.Contains($"console ({errors + 1} entries, {errors + 1} errors)", console);
            Assert.Contains("Error: The server refused the scene", console);
            Assert.DoesNotContain("Saving the scene", console);
        }

        [Fact]
        public void BadAddressIsRefusedAndTheHostsLobbyListsAndKicksAClient()
        {
            // A host name that is not an address is refused, and the field stays empty.
            Act("click MultiplayerButton", "type HostAddress localhost");
            Assert.Contains("HostAddress  [input \"\"]", Dump());
            // An unfinished address keeps Connect disabled, so clicking it starts no connection.
            Act("type HostAddress 10.0.0");
            Assert.Contains("Connect  [button, disabled]", Dump());
            Act("click Connect");
            Assert.DoesNotContain("Connecting to the host", Dump());

            // Hosting counts the host itself, which gives 1 of 8 players.
            Act("click Host", "frame 2");
            Assert.Contains("PlayersCount  \"1/8\"", Dump());
            // From here the client process must be ended whatever happens, which the finally block
            // below does.
            Process client = Client();
            // The client types the address the host's lobby shows (its transport's), as a person would pass it on.
            string address = ((Unity.Netcode.Transports.UTP.UnityTransport)Unity.Netcode.NetworkManager.Singleton.NetworkConfig.NetworkTransport).ConnectionData.Address;
            try
            {
                Type(client, "click MultiplayerButton", "type HostAddress " + address);
                // The host sees 2/8 only after the client has connected; Until keeps both editors
                // running frames until then.
                Until(client, () => Dump().Contains("PlayersCount  \"2/8\""));
                Assert.Contains("PlayerRow(Clone)", Dump());
                // The Copy Address check runs only when the DISPLAY environment variable is set.
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    Act("click CopyAddress");
                    Assert.Equal(address, System.Windows.Forms.Clipboard.GetText());
                }
                // Kicking the only client row drops the count back to 1/8, and the kicked editor's
                // process is expected to exit.
                Act("click PlayerRow(Clone)/Kick");
                Assert.Contains("PlayersCount  \"1/8\"", Dump());
                Until(client, () => client.HasExited);
                // Escape is expected to leave the lobby as it was.
                Act("key Escape");
                Assert.Contains("PlayersCount  \"1/8\"", Dump());
                // Picking option 1 of the platform mode dropdown must switch its icon to the
                // Desktop one.
                Act("choose PlatformMode 1");
                Assert.Equal(PlatformMode.Desktop + "Icon", UnityEngine.Object.FindObjectOfType<DropdownInfoSwitcher>().IconField.sprite.name);
            }
            finally
            {
                // The client is killed only if it is still running, so that it never outlives the
                // test.
                if (!client.HasExited) client.Kill();
            }
        }

        [Fact]
        public void ARefusedConnectionShowsItsErrorAndTheEditorStays()
        {
            // Nothing listens on a free port of this machine.
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            // Port 0 lets the operating system choose a free port; the listener is stopped at
            // once, so the port is known but nothing answers on it.
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string address = ((Unity.Netcode.Transports.UTP.UnityTransport)Unity.Netcode.NetworkManager.Singleton.NetworkConfig.NetworkTransport).ConnectionData.Address;
            // Six seconds give the connection attempt time to fail; the editor must show the error
            // and keep running.
            Act("click MultiplayerButton", $"type HostAddress {address}:{port}", "wait 6");
            Assert.Contains("Error  \"Could not connect to the host\"", Dump());
            Assert.False(UnityEngine.Player.HasQuit);
            // Going back from the failed attempt must still allow hosting a session.
            Act("click Connecting/Back", "click Host", "frame 2");
            Assert.Contains("PlayersCount  \"1/8\"", Dump());
        }

        [Fact]
        public void SwitchingToRussianChangesTextsImagesAndLinks()
        {
            try
            {
                // The setting and the LanguageManager are both switched, and the next frame shows
                // the Russian texts.
                Settings.Instance.Language = "ru";
                LanguageManager.Instance.ChangeLanguage(Settings.Instance.Language);
                Act("frame");
                // Carriage returns are stripped so that the two-line fragment matches whether the
                // dump ends its lines with \r\n or \n.
                Assert.Contains("MultiplayerButton  [button]\n        Text  \"Мультиплеер\"", Dump().Replace("\r", ""));
                Assert.Contains("Text  \"Сохранить\"", Dump());
                Assert.Contains("Play  [button]\n          Text  \"Десктоп\"", Dump().Replace("\r", ""));
                // The help label image is a localised sprite whose name carries the language
                // suffix.
                Assert.Equal("HelpLabel_ru", UnityEngine.Object.FindObjectOfType<LocalizedImage>().GetComponent<Image>().sprite.name);
                Act("click HelpButton");
                // The help link is built from the web host and the chosen language.
                Assert.Contains("[open url] " + Settings.Instance.WebHost + "/ru/help", Output);
            }
            finally
            {
                // English is restored even after a failed assert, so later tests read English
                // texts.
                Settings.Instance.Language = "en";
                LanguageManager.Instance.ChangeLanguage("en");
            }
        }

        /// <summary>A second editor, on a copy of this one's files whose settings lead to the same server.</summary>
        private static Process Client()
        {
            // Each client gets its own temporary folder, named by a new GUID, so runs never share
            // files.
            string here = Path.GetDirectoryName(typeof(JobsHud).Assembly.Location), dir = Path.Combine(Path.GetTempPath(), "hud-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Resources", "Localization"));
            // Only the assemblies, the language file and a settings file pointing at the same API
            // and web hosts are needed for the copy to reach the same server.
            foreach (string file in Directory.GetFiles(here).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.Copy(Path.Combine(here, "Resources", "Localization", "Language.json"), Path.Combine(dir, "Resources", "Localization", "Language.json"));
            File.WriteAllText(Path.Combine(dir, "settings.json"), new JObject { ["ApiHost"] = Settings.Instance.ApiHost, ["WebHost"] = Settings.Instance.WebHost }.ToString());
            // The copy runs under mono with its input redirected for commands and its output
            // redirected.
            var client = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(dir, "EvvavoEditor.exe")}\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Output is read and thrown away so that the child never blocks on a full output pipe.
            client.OutputDataReceived += (s, e) => { };
            client.BeginOutputReadLine();
            return client;
        }

        private static void Type(Process process, params string[] lines)
        {
            // One command per line, flushed so that the client gets them at once.
            foreach (string line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>Runs frames of both editors until the condition holds (20 s at most).</summary>
        private void Until(Process client, Func<bool> condition)
        {
            // The condition is checked before each round, with 50 ms between rounds; the assert
            // fails the test after 20 s.
            for (var clock = Stopwatch.StartNew(); !condition(); Thread.Sleep(50))
            {
                Assert.True(clock.ElapsedMilliseconds < 20000, "timed out");
                // The client is only sent frames while it runs, since Until also waits for the
                // kicked client to exit.
                if (!client.HasExited) Type(client, "frame 2");
                Act("frame 2");
            }
        }
    }
}
