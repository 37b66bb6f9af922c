// The start: the editor scene's heads-up part: the status bar, the error badges and the debug console, the tooltip label
// and the cursors, keyboard navigation, the help link, and the multiplayer window with its lobby.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;
using Evvavo.Multiplayer;
using Evvavo.UI;
using IngameDebugConsole;
using SmartLocalization;
using SmartLocalization.Editor;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Start
{
    /// <summary>
    /// Builds the editor scene's heads-up interface in code and wires its components by setting
    /// their private fields by name through Player.SetField. Build runs first and adds its root
    /// objects to roots. Join runs later, once the scene's other objects exist, to connect the
    /// network transport, the cursors and the side panels. _logConsole is the status bar's
    /// LogConsole, made in Build and finished in Join, so Join must not run before Build.
    /// </summary>
    internal static class Hud
    {
        /// <summary>
        /// Anchor points in normalized coordinates, where (0, 0) is the lower left corner and (1,
        /// 1) the upper right.
        /// </summary>
        private static readonly Vector2 BottomLeft = Vector2.zero, BottomRight = new Vector2(1f, 0f), Middle = new Vector2(0.5f, 0.5f),
            TopLeft = new Vector2(0f, 1f), TopRight = Vector2.one, Left = new Vector2(0f, 0.5f);
        private static LogConsole _logConsole;

        /// <summary>
        /// The console, the error canvas, the multiplayer canvas and the language object go into
        /// roots rather than under the editor object, so they are not hidden with the editor's
        /// panels.
        /// </summary>
        internal static void Build(List<GameObject> roots)
        {
            // The editor's event system (the overlays' part makes it) takes the keyboard navigation.
            GameObject events = EditorScene.Find<EvvavoStandaloneInputModule>().gameObject;
            events.AddComponent<EditorCanvasEventSystem>();
            events.AddComponent<NavigationController>();
            events.AddComponent<ButtonNavigationController>();
            // Made inactive so its DebugLogManager does not wake before the error badges are wired
            // to it; Unity runs Awake only when an object becomes active.
            var console = new GameObject("IngameDebugConsole");
            console.SetActive(false);
            DebugLogManager debugLog = console.AddComponent<DebugLogManager>();
            roots.Add(console);
            roots.Add(Errors(debugLog));
            // One of the editor's panels, under the editor object: shown in edit mode only.
            Canvas hud = UiKit.Canvas("Hud", 50);
            hud.gameObject.SetActive(true);
            hud.transform.SetParent(EditorScene.EditorUI, false);
            StatusBar(hud);
            TooltipLabel(hud);
            HelpButton(hud);
            roots.Add(Multiplayer(hud));
            // The launcher's language: in place before the scene's objects wake, and chosen again once they have started.
            LanguageManager.Instance.ChangeLanguage(Settings.Instance.Language);
            var language = new GameObject("Language");
            language.SetActive(false);
            language.AddComponent<LanguageChoice>();
            roots.Add(language);
        }

        internal static void Join()
        {
            var network = EditorScene.Find<EvvavoNetworkManager>();
            // Keeps a transport that is already set; otherwise it uses the UnityTransport on the
            // network manager's own object.
            if (!network.NetworkConfig.NetworkTransport) network.NetworkConfig.NetworkTransport = network.GetComponent<UnityTransport>();
            var cursors = EditorScene.Find<CursorChanger>();
            // Fills every public CursorData field of the CursorChanger with a blank 32 by 32
            // texture named after the field.
            foreach (FieldInfo f in typeof(CursorChanger).GetFields())
                if (f.FieldType == typeof(CursorData))
                    f.SetValue(cursors, new CursorData { Texture = new Texture2D(32, 32) { name = f.Name } });
            // The status bar stretches from the left panel's edge to the right one's (the screen's edges without them).
            RectTransform left = SidePanel(SpriteAlignment.LeftCenter), right = SidePanel(SpriteAlignment.RightCenter);
            if (right) Player.SetField(_logConsole, "rightSidebar", right);
            // Without a left panel, the bar stays where StatusBar put it, on the heads-up canvas
            // at the lower left.
            if (!left) return;
            Player.SetField(_logConsole, "leftSidebar", left);
            var bar = (RectTransform)_logConsole.transform;
            // The bar moves into the left panel and is anchored at its lower right corner, so it
            // starts at the panel's edge.
            bar.SetParent(left, false);
            bar.anchorMin = bar.anchorMax = BottomRight;
        }

        /// <summary>The panel a side panel's resize border resizes, on that side of the screen.</summary>
        private static RectTransform SidePanel(SpriteAlignment side)
        {
            // The true argument includes inactive panels. The first view whose private _alignment
            // matches wins, and null means there is no panel on that side.
            foreach (SidePanelView view in Object.FindObjectsOfType<SidePanelView>(true))
                if ((SpriteAlignment)Get(view, "_alignment") == side) return (RectTransform)Get(view, "_panelRect");
            return null;
        }

        /// <summary>
        /// Looks up a non-public instance field on the object's runtime type. A private field
        /// declared only on a base type is not found.
        /// </summary>
        private static object Get(object target, string field)
            => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>The error badge and the Linux bundle warning, bottom right; a click opens the console filtered.</summary>
        private static GameObject Errors(DebugLogManager console)
        {
            Canvas canvas = UiKit.Canvas("Errors", 60);
            // The error badge sits 30 units up and is 69 wide, filtered to errors. The Linux
            // warning sits above it at 64 units, is 30 wide, and is filtered to warnings.
            ErrorPopupHandler errors = Popup<ErrorPopupHandler>(canvas.transform, "ErrorPopup", 30f, "ERROR_POPUP_MESSAGE", DebugLogFilter.Error, console, 69f);
            // The count label sits inside the badge, 40 units from its left edge.
            TextMeshProUGUI count = UiKit.Text(errors.transform.GetChild(0), "Count", "", Left, new Vector2(40f, 0f), new Vector2(29f, 30f));
            Player.SetField(errors, "_errorMessageShortText", count);
            Popup<UsedWindowsBundlesOnLinuxHandler>(canvas.transform, "LinuxBundlesPopup", 64f, "LINUX_BUNDLES_POPUP_MESSAGE", DebugLogFilter.Warning, console, 30f);
            return canvas.gameObject;
        }

        private static T Popup<T>(Transform parent, string name, float y, string key, DebugLogFilter filter, DebugLogManager console, float width) where T : ErrorPopupBase
        {
            // Anchored at the parent's lower right, 10 units in from the right edge, at height y.
            T popup = UiKit.Add<T>(UiKit.Rect(parent, name, BottomRight, new Vector2(-10f, y), new Vector2(width, 30f)));
            Button badge = UiKit.Button(popup.transform, "Badge", null, BottomRight, Vector2.zero, new Vector2(width, 30f));
            badge.image.color = new Color(0.8f, 0.18f, 0.18f);
            TextMeshProUGUI message = Localize(UiKit.Text(badge.transform, "Message", "", Left, new Vector2(30f, 0f), new Vector2(400f, 30f)), key);
            // The long message starts hidden. The popup also gets 0.25 and 3 seconds for its
            // expand and stay-expanded times, and an ease-in-out curve from 0 to 1.
            message.gameObject.SetActive(false);
            Player.SetField(popup, "_errorMessageText", message);
            Player.SetField(popup, "_debugLogManager", console);
            Player.SetField(popup, "_errorPopupObject", badge.gameObject);
            Player.SetField(popup, "_popupButton", badge);
            Player.SetField(popup, "_popupRectTransform", badge.transform);
            Player.SetField(popup, "_filterType", filter);
            Player.SetField(popup, "_expandTime", 0.25f);
            Player.SetField(popup, "_stayExpandedTime", 3f);
            Player.SetField(popup, "_easeCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            return popup;
        }

        /// <summary>The status bar between the side panels.</summary>
        private static void StatusBar(Canvas hud)
        {
            // A 600 by 24 bar at the lower left; Join may later move it into the left side panel.
            RectTransform bar = UiKit.Rect(hud.transform, "StatusBar", BottomLeft, Vector2.zero, new Vector2(600f, 24f));
            Image background = UiKit.Image(bar, new Color(0.15f, 0.15f, 0.15f));
            // Not a raycast target, so clicks on the bar reach whatever lies under it.
            background.raycastTarget = false;
            _logConsole = UiKit.Add<LogConsole>(bar);
            Player.SetField(_logConsole, "textToShow", UiKit.Label(bar, ""));
            Player.SetField(_logConsole, "backgroundImage", background);
            // Zero-size rects at the canvas's lower corners stand in for the side panels' edges
            // until Join finds the real panels.
            Player.SetField(_logConsole, "leftSidebar", UiKit.Rect(hud.transform, "LeftEdge", BottomLeft, Vector2.zero, Vector2.zero));
            Player.SetField(_logConsole, "rightSidebar", UiKit.Rect(hud.transform, "RightEdge", BottomRight, Vector2.zero, Vector2.zero));
        }

        private static void TooltipLabel(Canvas hud)
        {
            RectTransform label = UiKit.Rect(hud.transform, "FullNameLabel", BottomLeft, Vector2.zero, Vector2.zero);
            // The background is anchored to the label's upper left, like the 300 by 20 text, and
            // neither blocks clicks.
            RectTransform background = UiKit.Rect(label, "Background", TopLeft, Vector2.zero, Vector2.zero);
            UiKit.Image(background, new Color(0.1f, 0.1f, 0.1f)).raycastTarget = false;
            var fullName = UiKit.Add<FullNameLabel>(label);
            Player.SetField(fullName, "text", UiKit.Text(label, "Text", "", TopLeft, Vector2.zero, new Vector2(300f, 20f)));
            Player.SetField(fullName, "background", background);
        }

        /// <summary>The help button: its label image and its page follow the language.</summary>
        private static void HelpButton(Canvas hud)
        {
            // With a null label key, the button shows the language's image from the LocalizedImage
            // below instead of text.
            Button help = Button(hud.transform, "HelpButton", null, TopRight, new Vector2(-10f, -50f), new Vector2(60f, 24f), "HUD_HELP_TOOLTIP");
            var image = help.gameObject.AddComponent<LocalizedImage>();
            image.Locales = new List<LocalizationImageContainer>
            {
                new LocalizationImageContainer { LocalizationKey = SystemLanguage.English, Image = UiKit.Blank("HelpLabel_en") },
                new LocalizationImageContainer { LocalizationKey = SystemLanguage.Russian, Image = UiKit.Blank("HelpLabel_ru") },
                new LocalizationImageContainer { LocalizationKey = SystemLanguage.Chinese, Image = UiKit.Blank("HelpLabel_cn") },
            };
            var url = help.gameObject.AddComponent<OpenApplicationURL>();
            // Every link is built from the configured WebHost: there is a language path for
            // English, Russian and Chinese and a plain help path for other languages.
            string site = Settings.Instance.WebHost;
            url.DefaultLink = site + "/help";
            url.EnglishLink = site + "/en/help";
            url.RussianLink = site + "/ru/help";
            url.ChineseLink = site + "/cn/help";
            help.onClick.AddListener(url.Open);
        }

        /// <summary>The multiplayer window: join a host by its address, or host a session; then the lobby, which stays
        /// when the session leaves the editor's mode.</summary>
        private static GameObject Multiplayer(Canvas hud)
        {
            // The window's canvas is a root of its own, not under the heads-up canvas, so leaving
            // edit mode hides the open button but not the window or the lobby.
            Canvas canvas = UiKit.Canvas("MultiplayerCanvas", 40);
            RectTransform window = UiKit.Rect(canvas.transform, "Multiplayer", Middle, Vector2.zero, new Vector2(460f, 380f));
            UiKit.Image(window, new Color(0.18f, 0.18f, 0.18f));
            var group = window.gameObject.AddComponent<NavigationGroup>();
            window.gameObject.SetActive(false);
            Button open = Button(hud.transform, "MultiplayerButton", "HUD_MULTIPLAYER", TopRight, new Vector2(-80f, -50f), new Vector2(110f, 24f), "HUD_MULTIPLAYER_TOOLTIP");
            open.onClick.AddListener(() => window.gameObject.SetActive(true));
            Localize(UiKit.Text(window, "Title", "", TopLeft, new Vector2(10f, -10f), new Vector2(300f, 24f), 16f), "MULTIPLAYER_TITLE");
            Button close = Button(window, "Close", null, TopRight, new Vector2(-8f, -8f), new Vector2(24f, 24f), "CLOSE_BUTTON");
            UiKit.Label((RectTransform)close.transform, "x");
            close.onClick.AddListener(() => window.gameObject.SetActive(false));

            TMP_InputField address = UiKit.Input(window, "HostAddress", "", TopLeft, new Vector2(10f, -50f), new Vector2(200f, 26f));
            address.gameObject.AddComponent<InputFieldIpValidation>();
            Button connect = Button(window, "Connect", "MULTIPLAYER_CONNECT", TopLeft, new Vector2(220f, -50f), new Vector2(110f, 26f));
            Button host = Button(window, "Host", "MULTIPLAYER_HOST", TopLeft, new Vector2(340f, -50f), new Vector2(110f, 26f));
            // Keyboard navigation follows this order, with Priority 0 to 3: address, Connect,
            // Host, Close.
            Selectable[] order = { address, connect, host, close };
            for (int i = 0; i < order.Length; i++)
            {
                var element = order[i].gameObject.AddComponent<NavigationElement>();
                element.NavigationGroup = group;
                element.Priority = i;
            }

            // The connecting screen starts hidden. Host shows it, and ConnectionButton receives it
            // as its connection screen.
            RectTransform screen = UiKit.Rect(window, "Connecting", TopLeft, new Vector2(10f, -90f), new Vector2(440f, 60f));
            var connecting = UiKit.Add<ConnectingToServerScreen>(screen);
            TextMeshProUGUI error = Localize(UiKit.Text(screen, "Error", "", TopLeft, Vector2.zero, new Vector2(300f, 24f)), "MULTIPLAYER_CONNECTIONERROR");
            Button back = Button(screen, "Back", "MULTIPLAYER_BACK", TopRight, Vector2.zero, new Vector2(100f, 26f));
            Button cancel = Button(screen, "Cancel", "CANCEL", TopRight, Vector2.zero, new Vector2(100f, 26f));
            Player.SetField(connecting, "_connectionText", UiKit.Text(screen, "Status", "", TopLeft, Vector2.zero, new Vector2(300f, 24f)).gameObject);
            Player.SetField(connecting, "_errorText", error.gameObject);
            Player.SetField(connecting, "_backButton", back.gameObject);
            Player.SetField(connecting, "_cancelButton", cancel.gameObject);
            screen.gameObject.SetActive(false);
            var connection = connect.gameObject.AddComponent<ConnectionButton>();
            Player.SetField(connection, "_ipInputField", address);
            Player.SetField(connection, "_connectionScreen", screen.gameObject);

            // The lobby shows with the connection's state once a client connects, and at once for the host.
            GameObject lobby = Lobby(screen);
            // These are two listeners on the same click: the host starts before the screen holding
            // the lobby is shown.
            host.onClick.AddListener(() => NetworkManager.Singleton.StartHost());
            host.onClick.AddListener(() => screen.gameObject.SetActive(true));
            // A lobby that started during a failed or cancelled connect took the client's role: a new one, built
            // under the hidden screen, starts again with the next connect or host.
            void Renew()
            {
                // Destroy takes effect at the end of the frame, so the old and new lobby briefly
                // coexist under the screen. The new one replaces the captured lobby variable.
                screen.gameObject.SetActive(false);
                Object.Destroy(lobby);
                lobby = Lobby(screen);
            }
            cancel.onClick.AddListener(connecting.Cancel);
            back.onClick.AddListener(Renew);
            connecting.OnConnectionError = new UnityEngine.Events.UnityEvent();
            // The lambda reads the captured lobby variable when it runs, so after Renew it hides
            // the new lobby rather than the destroyed one.
            connecting.OnConnectionError.AddListener(() => lobby.SetActive(false));
            connecting.OnConnectionCanceled = new UnityEngine.Events.UnityEvent();
            connecting.OnConnectionCanceled.AddListener(Renew);
            return canvas.gameObject;
        }

        /// <summary>The lobby: the players ("n/8") with a kick button each for the host, the address, start and copy.</summary>
        private static GameObject Lobby(RectTransform screen)
        {
            // Built under the connecting screen, 70 units down, so it shows and hides with that
            // screen.
            RectTransform root = UiKit.Rect(screen, "Lobby", TopLeft, new Vector2(0f, -70f), new Vector2(440f, 210f));
            var lobby = UiKit.Add<EvvavoNetworkLobbyUI>(root);
            UiKit.Add<SessionController>(root);
            RectTransform players = UiKit.Rect(root, "Players", TopLeft, new Vector2(0f, -30f), new Vector2(300f, 150f));
            lobby.Selection = UiKit.Rect(players, "Selection", TopLeft, Vector2.zero, Vector2.zero);
            lobby.ShowSelectionIfOwned = true;
            // The row templates live under an inactive holder, so they never show themselves.
            RectTransform prefabs = UiKit.Rect(root, "Prefabs", TopLeft, Vector2.zero, Vector2.zero);
            prefabs.gameObject.SetActive(false);
            // The host and connecting rows have no kick button; only the connected player row has
            // one.
            Player.SetField(lobby, "_connectedHostPlayerUI", Row(prefabs, "HostRow", false));
            Player.SetField(lobby, "_connectedPlayerUi", Row(prefabs, "PlayerRow", true));
            Player.SetField(lobby, "_connectingPlayerUi", Row(prefabs, "ConnectingRow", false));
            Player.SetField(lobby, "_lobbyUiRoot", players);
            Player.SetField(lobby, "_ip", UiKit.Text(root, "Address", "", TopLeft, Vector2.zero, new Vector2(200f, 24f)));
            Player.SetField(lobby, "_playersCounter", UiKit.Text(root, "PlayersCount", "", TopLeft, new Vector2(220f, 0f), new Vector2(60f, 24f)));
            // The Start and copy-address buttons sit in this block, which the lobby receives as
            // ServerBlock.
            RectTransform server = UiKit.Rect(root, "ServerBlock", TopRight, Vector2.zero, new Vector2(130f, 90f));
            lobby.ServerBlock = server.gameObject;
            Player.SetField(lobby, "_startSessionButton", Button(server, "Start", "MULTIPLAYER_START", TopRight, Vector2.zero, new Vector2(130f, 26f)));
            Button copy = Button(server, "CopyAddress", "MULTIPLAYER_COPYADDRESS", TopRight, new Vector2(0f, -32f), new Vector2(130f, 26f));
            copy.onClick.AddListener(lobby.CopyServerIp);
            ModeDropdown(root, lobby);
            return root.gameObject;
        }

        private static GameObject Row(Transform prefabs, string name, bool kick)
        {
            // Each row is an inactive template: a 200-wide nickname text and, when kick is true, a
            // 90-wide Kick button at its right.
            RectTransform row = UiKit.Rect(prefabs, name, TopLeft, Vector2.zero, new Vector2(300f, 26f));
            UiKit.Text(row, "Nickname", "", TopLeft, Vector2.zero, new Vector2(200f, 26f));
            if (kick) Button(row, "Kick", "MULTIPLAYER_KICK", TopRight, Vector2.zero, new Vector2(90f, 26f));
            row.gameObject.SetActive(false);
            return row.gameObject;
        }

        /// <summary>The platform this player joins the session in, in the chosen language.</summary>
        private static void ModeDropdown(RectTransform lobby, EvvavoNetworkLobbyUI lobbyUi)
        {
            TMP_Dropdown dropdown = UiKit.Dropdown(lobby, "PlatformMode", TopRight, new Vector2(0f, -100f), new Vector2(130f, 26f));
            // Each entry pairs a localization key with the mode it selects, listed in the order
            // VR, desktop, spectator.
            var items = new[] { ("MULTIPLAYER_VR", PlatformMode.VR), ("MULTIPLAYER_DESKTOP", PlatformMode.Desktop), ("MULTIPLAYER_SPECTATOR", PlatformMode.Spectator) };
            var options = new PlatformModeDropdownItem[items.Length];
            // Each option gets one English image container holding a blank icon named after its
            // mode, for example VRIcon for PlatformMode.VR.
            for (int i = 0; i < items.Length; i++)
                options[i] = new PlatformModeDropdownItem
                {
                    SmartLocalizationKey = items[i].Item1,
                    TargetPlatformMode = items[i].Item2,
                    ImageContainers = new List<LocalizationImageContainer> { new LocalizationImageContainer { LocalizationKey = SystemLanguage.English, Image = UiKit.Blank(items[i].Item2 + "Icon") } },
                };
            Player.SetField(dropdown.gameObject.AddComponent<LocalizedDropdown>(), "_items", options);
            // The chosen mode's icon beside its title, both coloured while the list is open.
            var info = dropdown.gameObject.AddComponent<DropdownInfoSwitcher>();
            info.Dropdown = dropdown;
            info.TitleField = dropdown.captionText;
            info.IconField = UiKit.Image(UiKit.Rect(dropdown.transform, "Icon", new Vector2(1f, 0.5f), new Vector2(-6f, 0f), new Vector2(20f, 20f)), Color.white);
            info.NormalTextColor = Color.white;
            info.OpenedDropdownTextColor = Overlays.Accent;
            // The icons come from each option's only image container, with the same sprite for
            // both states: white normally and Overlays.Accent while the list is open.
            info.InfoContainers = options.Select(o => o.ImageContainers[0].Image).Select(icon => new DropdownInfoSwitcher.IconInfoContainer
                { NormalIcon = icon, OpenedDropdownIcon = icon, NormalIconColor = Color.white, OpenedDropdownIconColor = Overlays.Accent }).ToList();
            var modes = dropdown.gameObject.AddComponent<PlatformModeDropdown>();
            Player.SetField(modes, "_options", options);
            modes.PlatformModeChanged = new UnityEventPlatformMode();
            // A choice in the list goes to the lobby as this player's platform mode.
            modes.PlatformModeChanged.AddListener(lobbyUi.SetPlatformMode);
        }

        /// <summary>A button with its localized label, and with a localized tooltip and the pointer cursor if it has a tooltip key.</summary>
        private static Button Button(Transform parent, string name, string key, Vector2 anchor, Vector2 pos, Vector2 size, string tooltip = null)
        {
            // A null key passes null to UiKit.Button and adds no localized text; any other key
            // gets an empty label that LocalizedTextMeshPro fills. For example, Close has no key,
            // so the caller adds its x label itself.
            Button button = UiKit.Button(parent, name, key == null ? null : "", anchor, pos, size);
            if (key != null) Localize(button.GetComponentInChildren<TMP_Text>(true), key);
            // Only buttons with a tooltip key get the tooltip handler and ButtonPointerHandler.
            if (tooltip == null) return button;
            button.gameObject.AddComponent<SmartLocalizationTooltipHandler>().LocalizationKey = tooltip;
            button.gameObject.AddComponent<ButtonPointerHandler>();
            return button;
        }

        /// <summary>
        /// Returns the same text, so a call can both localize it and keep the reference in one
        /// expression.
        /// </summary>
        private static T Localize<T>(T text, string key) where T : TMP_Text
        {
            text.gameObject.AddComponent<LocalizedTextMeshPro>().localizedKey = key;
            return text;
        }
    }

    /// <summary>The launcher's part: the language of the settings, chosen once the editor's scene has started (its listeners hear it).</summary>
    internal class LanguageChoice : MonoBehaviour
    {
        /// <summary>
        /// Start runs only after the inactive Language root is activated, and after the Awake of
        /// objects activated with it.
        /// </summary>
        private void Start() => LanguageManager.Instance.ChangeLanguage(Settings.Instance.Language);
    }
}
