// The start: the editor scene's overlays: popups, the escape menu with its settings, the VR canvas, the loading screen
// and overlays, the starter edition's logos, and the application's small handlers.
using System.Collections.Generic;
using DesktopEditor.Scripts.EditorUI;
using DesktopEditor.Scripts.Utility;
using Evvavo.Desktop;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;
using Evvavo.UI;
using SmartLocalization;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo.Start
{
    /// <summary>
    /// Builds the editor scene's overlays in two phases. Build creates every object and stores the
    /// pieces that need the editor in static fields. Join runs afterwards, once EditorScene can
    /// find the editor's components, and wires those pieces to them. Join reads _popupController,
    /// _starterLogo, _dpiScaler, _canvasHider and EditorButtons, so it needs Build to have run
    /// first.
    /// </summary>
    internal static class Overlays
    {
        /// <summary>
        /// Shared anchors. Center is for centred windows. Top is for rows laid down from a panel's
        /// top edge with negative y. TopLeft is for labels and fields offset from a corner.
        /// </summary>
        private static readonly Vector2 Center = new Vector2(0.5f, 0.5f), Top = new Vector2(0.5f, 1f), TopLeft = new Vector2(0f, 1f);
        /// <summary>
        /// Dark is a near-black at 95% opacity used behind windows and panels. Accent marks pressed
        /// menu buttons, the notification panel and highlighted dropdown items. Both are internal,
        /// so other builders can reuse them.
        /// </summary>
        internal static readonly Color Dark = new Color(0.12f, 0.12f, 0.12f, 0.95f), Accent = new Color(0.2f, 0.6f, 1f);

        /// <summary>
        /// Parent of the popup prefabs. Build deactivates it, so every prefab placed under it stays
        /// an inactive template.
        /// </summary>
        private static Transform _prefabs;
        /// <summary>
        /// Assigned in Settings, which Menu calls. Build then hands it the SmoothCamera component,
        /// so Menu must have run before that step.
        /// </summary>
        private static SettingsMenu _settings;
        /// <summary>
        /// Assigned by VrCanvas, which fills its buttons and root by field name.
        /// </summary>
        private static VrCanvasView _vrCanvas;
        /// <summary>
        /// Created in StarterEdition; Join gives it the left sidebar's transform when the sidebar
        /// exists.
        /// </summary>
        private static StarterEditionDesktopLogoManager _starterLogo;
        /// <summary>
        /// Added to the escape menu canvas in Menu; Join hands it the editor controller under
        /// "_editorController".
        /// </summary>
        private static DesktopPopupController _popupController;
        /// <summary>
        /// Join fills it with every CanvasScaler in the scene, including inactive ones.
        /// </summary>
        private static CanvasDPIScaler _dpiScaler;
        /// <summary>
        /// Join fills it with every Canvas under the editor UI, including inactive ones.
        /// </summary>
        private static MinimizedWindowCanvasHider _canvasHider;
        /// <summary>
        /// Each VR canvas button paired with its target word ("save", "vr", "editor" or "player").
        /// VrCanvas collects the pairs and Join binds them to editor actions.
        /// </summary>
        private static readonly List<(Button button, string target)> EditorButtons = new List<(Button, string)>();

        /// <summary>
        /// Each builder returns one root object, and the roots are added in this order. Handlers
        /// reads _fullScreenButton, which only Menu sets, so Menu must come before Handlers. The
        /// smooth camera step reads _settings, which Menu also sets.
        /// </summary>
        internal static void Build(List<GameObject> roots)
        {
            // Without this Clear, a second Build would keep the earlier build's buttons, and Join
            // would add listeners to them as well.
            EditorButtons.Clear();
            var prefabs = new GameObject("OverlayPrefabs");
            prefabs.SetActive(false);
            _prefabs = prefabs.transform;
            roots.Add(EventSystems());
            roots.Add(Popups());
            roots.Add(Menu());
            roots.Add(VrCanvas());
            roots.Add(Loading());
            roots.Add(Overlay<LoadingOverlay>("LoadingOverlay", false));
            roots.Add(Overlay<SpawnLoadingOverlay>("SpawnLoadingOverlay", false));
            roots.Add(Overlay<ModeLoadingOverlay>("ModeLoadingOverlay", false));
            roots.Add(StarterEdition());
            roots.Add(Handlers());
            // The smooth camera object starts inactive and its Camera disabled; only its
            // SmoothCamera component is handed to the settings menu.
            var smooth = new GameObject("SmoothCamera");
            smooth.SetActive(false);
            smooth.AddComponent<Camera>().enabled = false;
            _settings.SmoothCamera = smooth.AddComponent<SmoothCamera>();
            roots.Add(smooth);
        }

        /// <summary>
        /// Needs EditorScene to hold the editor controller. The controller is used without a null
        /// check.
        /// </summary>
        internal static void Join()
        {
            var controller = EditorScene.Find<EditorController>();
            Player.SetField(_popupController, "_editorController", controller);
            // Each button gets the controller method matching its target word, added as a click
            // listener.
            foreach (var (button, target) in EditorButtons)
            {
                // Any target other than save, vr or editor keeps this default. So "player" maps to
                // SetDesktopPlayerMode, and so would an unknown word.
                UnityAction action = controller.SetDesktopPlayerMode;
                if (target == "save") action = controller.Save;
                else if (target == "vr") action = controller.SetVRMode;
                else if (target == "editor") action = controller.SetDesktopEditorMode;
                button.onClick.AddListener(action);
            }
            var sidebar = EditorScene.Find<LeftSidebarTabs>();
            // When no LeftSidebarTabs is found, the logo manager's sidebar field is left unset.
            if (sidebar) Player.SetField(_starterLogo, "_leftSidebarCanvasTransform", sidebar.transform);
            // Passing true to FindObjectsOfType includes inactive objects. Scalers on canvases
            // that are still hidden are collected too.
            Player.SetField(_dpiScaler, "_scalers", Object.FindObjectsOfType<CanvasScaler>(true));
            // GetComponentsInChildren(true) includes inactive children, so hidden editor canvases
            // are handed over as well.
            Player.SetField(_canvasHider, "_canvases", EditorScene.EditorUI.GetComponentsInChildren<Canvas>(true));
        }

        /// <summary>
        /// Every overlay canvas scales with screen size. The order value stacks them: loading
        /// screen 200 over the loading overlays at 150, popups at 100, escape menu at 90, starter
        /// edition at 20, and the VR canvas at 5.
        /// </summary>
        private static Canvas RootCanvas(string name, int order)
        {
            Canvas canvas = UiKit.Canvas(name, order);
            canvas.gameObject.AddComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            return canvas;
        }

        /// <summary>
        /// Adds a LocalizedTextMeshPro holding the key and returns the same text, so calls can be
        /// nested. Popups pass an empty key.
        /// </summary>
        private static TMP_Text Localized(TMP_Text text, string key)
        {
            text.gameObject.AddComponent<LocalizedTextMeshPro>().localizedKey = key;
            return text;
        }

        /// <summary>
        /// A rect with a coloured image, used for window and panel backgrounds.
        /// </summary>
        private static RectTransform Panel(Transform parent, string name, Vector2 anchor, Vector2 pos, Vector2 size, Color color)
        {
            RectTransform rt = UiKit.Rect(parent, name, anchor, pos, size);
            UiKit.Image(rt, color);
            return rt;
        }

        /// <summary>
        /// A 24-high label anchored top-left, 280 wide by default, with empty text and the given
        /// localization key.
        /// </summary>
        private static TMP_Text Label(Transform parent, string name, string key, Vector2 pos, float width = 280f)
            => Localized(UiKit.Text(parent, name, "", TopLeft, pos, new Vector2(width, 24f)), key);

        /// <summary>The editor's event system with the platform's input module, and the one the play mode's UI uses (off in the scene until a play mode).</summary>
        private static GameObject EventSystems()
        {
            // The editor's event system object. It holds EventSystemFocusFix and
            // EvvavoStandaloneInputModule and is left inactive here.
            var editor = new GameObject("EventSystem", typeof(EventSystemFocusFix), typeof(EvvavoStandaloneInputModule));
            editor.SetActive(false);
            var play = new GameObject("PlayModeEventSystem");
            // The play-mode object sits under the editor one, so it also stays inactive while its
            // parent does.
            play.transform.SetParent(editor.transform, false);
            var eventSystem = play.AddComponent<EventSystem>();
            // The play-mode EventSystem starts disabled. PlayModeEventSystem receives it under
            // "_eventSystem".
            eventSystem.enabled = false;
            play.AddComponent<StandaloneInputModule>();
            Player.SetField(play.AddComponent<PlayModeEventSystem>(), "_eventSystem", eventSystem);
            return editor;
        }

        private static GameObject Popups()
        {
            // The popup canvas sorts at 100: above the escape menu (90), below the loading
            // overlays (150).
            Canvas canvas = RootCanvas("PopupCanvas", 100);
            var manager = canvas.gameObject.AddComponent<DesktopPopupManager>();
            // Both prefabs are built under the inactive _prefabs. The manager only holds them as
            // templates.
            manager.DesktopPopupTwoButtonsPrefab = Popup("DesktopPopupTwoButtons", false);
            manager.DesktopPopupThreeButtonsPrefab = Popup("DesktopPopupThreeButtons", true);
            return canvas.gameObject;
        }

        /// <summary>A popup prefab: a screen blocker with a window of title, message and buttons (second and cancel; ok too on the three-button one).</summary>
        private static GameObject Popup(string name, bool withOk)
        {
            // The root fills its parent and is dimmed to 50% black, blocking clicks behind the
            // window.
            RectTransform root = UiKit.Fill(_prefabs, name);
            UiKit.Image(root, new Color(0f, 0f, 0f, 0.5f));
            var popup = root.gameObject.AddComponent<DesktopPopup>();
            // A centred 520×220 window holding the title at 10 below its top, the description at
            // 50 below, and the buttons along its bottom.
            RectTransform window = Panel(root, "Window", Center, Vector2.zero, new Vector2(520f, 220f), Dark);
            popup.Title = Localized(UiKit.Text(window, "Title", "", Top, new Vector2(0f, -10f), new Vector2(500f, 30f), 20f), "");
            popup.Description = Localized(UiKit.Text(window, "Description", "", Top, new Vector2(0f, -50f), new Vector2(500f, 100f)), "");
            // Places a 150×40 button 15 above the window's bottom centre, x pixels from the
            // middle. Its label comes back through the out parameter so the popup gets both the
            // button and its text.
            Button PopupButton(string buttonName, float x, out TMP_Text text)
            {
                Button button = UiKit.Button(window, buttonName, "", new Vector2(0.5f, 0f), new Vector2(x, 15f), new Vector2(150f, 40f));
                text = Localized(button.GetComponentInChildren<TMP_Text>(true), "");
                return button;
            }
            // With ok, the buttons sit at -170, 0 and 170: 150-wide buttons with 20-pixel gaps.
            // Without ok, second and cancel sit at -85 and 85, which also leaves a 20-pixel gap
            // (170 - 150) between them.
            if (withOk) popup.OkButton = PopupButton("Ok", -170f, out popup.OkButtonText);
            popup.SecondButton = PopupButton("Second", withOk ? 0f : -85f, out popup.SecondButtonText);
            popup.CancelButton = PopupButton("Cancel", withOk ? 170f : 85f, out popup.CancelButtonText);
            return root.gameObject;
        }

        /// <summary>An escape menu button: its graphic tinted on hover and press, Clicked running the action.</summary>
        private static AdvancedButton MenuButton(Transform parent, string name, string key, float y, UnityAction clicked)
        {
            // A 260×36 row hanging y below the parent's top.
            RectTransform rt = UiKit.Rect(parent, name, Top, new Vector2(0f, y), new Vector2(260f, 36f));
            Image image = UiKit.Image(rt, Color.white);
            var button = rt.gameObject.AddComponent<AdvancedButton>();
            // One tint container over the row's image: grey when normal, lighter grey on hover,
            // Accent when pressed, fading over 0.1.
            button.Containers = new[] { new GraphicTintContainer { TargetGraphic = image, ColorBlock = new ColorBlock
                { normalColor = new Color(0.25f, 0.25f, 0.25f), highlightedColor = new Color(0.35f, 0.35f, 0.35f), pressedColor = Accent, fadeDuration = 0.1f } } };
            // Clicked is set to a new UnityEvent before the action is added, so the listener
            // always has an event to attach to.
            button.Clicked = new UnityEvent();
            button.Clicked.AddListener(clicked);
            // The label is created empty and carries the given localization key.
            Localized(UiKit.Label(rt, ""), key);
            return button;
        }

        private static GameObject Menu()
        {
            // The escape menu canvas sorts at 90, under popups. The popup controller shares this
            // canvas object.
            Canvas canvas = RootCanvas("EscapeMenuCanvas", 90);
            var desktopMenu = canvas.gameObject.AddComponent<DesktopEscapeMenu>();
            _popupController = canvas.gameObject.AddComponent<DesktopPopupController>();

            // The menu fills the canvas with a 40% black dim. Its CanvasGroup becomes the desktop
            // menu's Canvas.
            RectTransform menu = UiKit.Fill(canvas.transform, "Menu");
            UiKit.Image(menu, new Color(0f, 0f, 0f, 0.4f));
            desktopMenu.Canvas = menu.gameObject.AddComponent<CanvasGroup>();
            // Main and the menu container are both 300×480 and centred. Settings later puts its
            // panel under Main as well.
            desktopMenu.MainContainer = UiKit.Rect(menu, "Main", Center, Vector2.zero, new Vector2(300f, 480f));
            desktopMenu.MenuContainer = Panel(desktopMenu.MainContainer, "MenuContainer", Center, Vector2.zero, new Vector2(300f, 480f), Dark);
            Transform buttons = desktopMenu.MenuContainer;

            // The buttons container carries the EscapeMenu whose switch methods the buttons call.
            var escape = buttons.gameObject.AddComponent<EscapeMenu>();
            escape.ProjectDescriptionText = UiKit.Text(buttons, "Description", "", Top, new Vector2(0f, -10f), new Vector2(280f, 60f));
            // Buttons step down 40 pixels from -80.
            escape.VRButton = MenuButton(buttons, "VR", "MULTIPLAYER_VR", -80f, escape.SwitchToVR);
            escape.NettledeskButton = MenuButton(buttons, "NettleDesk", "MULTIPLAYER_NETTLEDESK", -120f, escape.SwitchToNettleDesk);
            escape.ARButton = MenuButton(buttons, "AR", "MULTIPLAYER_AR", -160f, escape.SwitchToAR);
            // The three "DesktopPlayerFrom" buttons reuse the y values of VR, NettleDesk and AR
            // (-80, -120, -160), so each occupies its counterpart's slot.
            escape.DPFromVRButton = MenuButton(buttons, "DesktopPlayerFromVR", "MULTIPLAYER_DESKTOP", -80f, escape.SwitchToDesktopPlayer);
            escape.DPFromNettledeskButton = MenuButton(buttons, "DesktopPlayerFromNettleDesk", "MULTIPLAYER_DESKTOP", -120f, escape.SwitchToDesktopPlayer);
            escape.DPFromARButton = MenuButton(buttons, "DesktopPlayerFromAR", "MULTIPLAYER_DESKTOP", -160f, escape.SwitchToDesktopPlayer);
            escape.DEButton = MenuButton(buttons, "DesktopEditor", "MENU_DESKTOP_EDITOR", -200f, escape.SwitchToDesktopEditor);
            // Settings calls the desktop menu's SwitchSettings, not a method of EscapeMenu.
            escape.SettingsButton = MenuButton(buttons, "Settings", "MENU_SETTINGS", -240f, desktopMenu.SwitchSettings);
            // Exit at -420 spans 420 to 456 below the top of the 480-high container.
            AdvancedButton exit = MenuButton(buttons, "Exit", "MENU_EXIT", -420f, escape.Exit);
            // The state switcher's three states are empty children that fill the Exit button.
            var states = exit.gameObject.AddComponent<StateSwitcherButton>();
            states.NormalState = UiKit.Fill(exit.transform, "Normal").gameObject;
            states.HighlightedState = UiKit.Fill(exit.transform, "Highlighted").gameObject;
            states.ClickedState = UiKit.Fill(exit.transform, "Clicked").gameObject;
            // A plain Button at -380. It is stored in _fullScreenButton, and Handlers wires it to
            // the fullscreen disabler.
            Button windowed = UiKit.Button(buttons, "Windowed", "", Top, new Vector2(0f, -380f), new Vector2(260f, 36f));
            Localized(windowed.GetComponentInChildren<TMP_Text>(true), "MENU_WINDOWED");
            // Builds the settings panel under MainContainer and sets _settings. It runs before the
            // menu is hidden.
            Settings(desktopMenu);
            // The whole menu, settings panel included, starts hidden.
            menu.gameObject.SetActive(false);

            // A 40×36 Accent panel anchored to the top. Its anchored y starts at 40 and its
            // TargetPosition is -20.
            RectTransform notice = Panel(canvas.transform, "Notification", Top, new Vector2(0f, 40f), new Vector2(40f, 36f), Accent);
            var message = notice.gameObject.AddComponent<MenuNotificationMessage>();
            message.PanelRectTransform = notice;
            message.TargetPosition = new Vector2(0f, -20f);
            message.TextField = UiKit.Text(notice, "Text", "", Center, Vector2.zero, new Vector2(0f, 36f));
            // Set here and read in Handlers, so Menu must run before Handlers.
            _fullScreenButton = windowed;
            return canvas.gameObject;
        }

        /// <summary>
        /// Assigned in Menu and read in Handlers.
        /// </summary>
        private static Button _fullScreenButton;

        /// <summary>A settings dropdown with its arrow flipping while open and its items' colours following selection.</summary>
        private static TMP_Dropdown Dropdown(Transform field, float y)
        {
            // A 260×28 dropdown 10 in from the field's left, y below its top.
            TMP_Dropdown dropdown = UiKit.Dropdown(field, "Dropdown", TopLeft, new Vector2(10f, y), new Vector2(260f, 28f));
            // The arrow is 16 pixels square, 6 in from the dropdown's right edge and vertically
            // centred.
            RectTransform arrow = UiKit.Rect(dropdown.transform, "Arrow", new Vector2(1f, 0.5f), new Vector2(-6f, 0f), new Vector2(16f, 16f));
            var switcher = dropdown.gameObject.AddComponent<DropdownArrowSwitcher>();
            switcher.Arrow = UiKit.Image(arrow, Color.white, UiKit.Blank("arrow"));
            switcher.Dropdown = dropdown;
            // The element goes on the item text's parent, the row that the dropdown's items are
            // made from.
            var element = dropdown.itemText.transform.parent.gameObject.AddComponent<CustomDropdownElement>();
            element.Name = dropdown.itemText;
            element.Dropdown = dropdown;
            // Item text is white normally and Accent when highlighted.
            element.NormalTextColor = Color.white;
            element.HighlightedTextColor = Accent;
            return dropdown;
        }

        /// <summary>The animated circle that confirms a choice.</summary>
        private static SelectionCircleAnimations Applied(Transform field)
        {
            // A 16-pixel circle in the field's top-right corner, inset 5 on each side.
            RectTransform circle = UiKit.Rect(field, "Applied", new Vector2(1f, 1f), new Vector2(-5f, -5f), new Vector2(16f, 16f));
            var animations = circle.gameObject.AddComponent<SelectionCircleAnimations>();
            // A bare Animator is added and handed over under "_animator".
            Player.SetField(animations, "_animator", circle.gameObject.AddComponent<Animator>());
            return animations;
        }

        /// <summary>
        /// A 280-wide row y below the parent's top, with its label at the top-left, 10 in. The
        /// default height of 70 leaves room for a control placed at -30 under the label.
        /// </summary>
        private static RectTransform Field(Transform parent, string name, string key, float y, float height = 70f)
        {
            RectTransform field = UiKit.Rect(parent, name, Top, new Vector2(0f, y), new Vector2(280f, height));
            Label(field, "Label", key, new Vector2(10f, 0f));
            return field;
        }

        private static void Settings(DesktopEscapeMenu desktopMenu)
        {
            // A 300×620 panel under MainContainer, centred like the menu container. Its
            // CanvasGroup alpha starts at 0, and the panel is deactivated at the end.
            RectTransform panel = desktopMenu.SettingsContainer = Panel(desktopMenu.MainContainer, "Settings", Center, Vector2.zero, new Vector2(300f, 620f), Dark);
            desktopMenu.SettingsContainerCanvasGroup = panel.gameObject.AddComponent<CanvasGroup>();
            desktopMenu.SettingsContainerCanvasGroup.alpha = 0f;
            // Stored in _settings. Build later hands it the SmoothCamera.
            var settings = _settings = panel.gameObject.AddComponent<SettingsMenu>();

            RectTransform fov = Field(panel, "FieldOfView", "SETTINGS_FIELD_OF_VIEW", -10f);
            settings.FieldOfViewField = fov.gameObject;
            // The slider's range comes from SmoothCamera.MinFovAngle and MaxFovAngle and is
            // limited to whole numbers.
            settings.FieldOfViewSlider = UiKit.Slider(fov, "Slider", TopLeft, new Vector2(40f, -30f), new Vector2(200f, 20f), SmoothCamera.MinFovAngle, SmoothCamera.MaxFovAngle);
            settings.FieldOfViewSlider.wholeNumbers = true;
            settings.FieldOfViewSlider.onValueChanged.AddListener(settings.OnFieldOfViewValueChanged);
            var sliderFields = fov.gameObject.AddComponent<SliderFields>();
            sliderFields.Slider = settings.FieldOfViewSlider;
            // The slider spans x 40 to 240. Min sits at 5, left of it. Max at 245 sits just past
            // its end. Value's 40-wide box from 120 to 160 is centred on 140, the slider's middle,
            // 20 below it.
            sliderFields.MinValueField = UiKit.Text(fov, "Min", "", TopLeft, new Vector2(5f, -30f), new Vector2(30f, 20f));
            sliderFields.MaxValueField = UiKit.Text(fov, "Max", "", TopLeft, new Vector2(245f, -30f), new Vector2(30f, 20f));
            sliderFields.ValueField = UiKit.Text(fov, "Value", "", TopLeft, new Vector2(120f, -50f), new Vector2(40f, 20f));

            RectTransform smooth = Field(panel, "SmoothCamera", "SETTINGS_SMOOTH_CAMERA", -80f, 30f);
            settings.SmoothCameraField = smooth.gameObject;
            // A 24-pixel toggle with no label, 10 in from the field's top-right corner.
            settings.SmoothCameraToggle = UiKit.Toggle(smooth, "Toggle", null, new Vector2(1f, 1f), new Vector2(-10f, 0f), new Vector2(24f, 24f));
            settings.SmoothCameraToggle.onValueChanged.AddListener(settings.OnSmoothCameraValueChanged);

            RectTransform stylus = Field(panel, "StylusEmulation", "SETTINGS_STYLUS", -80f, 30f);
            settings.StylusEmulationField = stylus.gameObject;
            settings.StylusEmulationToggle = UiKit.Toggle(stylus, "Toggle", null, new Vector2(1f, 1f), new Vector2(-10f, 0f), new Vector2(24f, 24f));
            settings.StylusEmulationToggle.onValueChanged.AddListener(settings.OnStylusEmulationChanged);

            // Controller emulation gets its headset dropdown at -30 and an applied circle.
            RectTransform emulation = Field(panel, "ControllerEmulation", "SETTINGS_CONTROLLER_EMULATION", -120f);
            settings.EmulationControllerField = emulation.gameObject;
            var controllers = emulation.gameObject.AddComponent<ControllerEmulationSettings>();
            controllers.HeadsetNamesDropdown = Dropdown(emulation, -30f);
            Player.SetField(controllers, "_selectionAnimations", Applied(emulation));

            // A 140-high container at -200. Move type sits at 0 and vignette at -70, each 70 high,
            // so the two fields fill it exactly and it ends at -340.
            RectTransform vrPlayer = UiKit.Rect(panel, "VrPlayer", Top, new Vector2(0f, -200f), new Vector2(280f, 140f));
            var moveTypes = vrPlayer.gameObject.AddComponent<VRPlayerMoveTypeSettings>();
            RectTransform move = Field(vrPlayer, "MoveType", "SETTINGS_MOVE_TYPE", 0f);
            moveTypes.MoveTypeDropdownContainer = move.gameObject;
            moveTypes.MoveTypeDropdown = Dropdown(move, -30f);
            moveTypes.MoveTypeApplyAnimation = Applied(move);
            RectTransform vignette = Field(vrPlayer, "Vignette", "SETTINGS_VIGNETTE", -70f);
            moveTypes.VignetteTypeDropdownContainer = vignette.gameObject;
            moveTypes.VignetteTypeDropdown = Dropdown(vignette, -30f);
            moveTypes.VignetteApplyAnimation = Applied(vignette);

            // Placed at -350, just below the VR player container, which ends at -340.
            RectTransform runtimes = Field(panel, "OpenXRRuntime", "SETTINGS_OPENXR_RUNTIME", -350f);
            var openXR = runtimes.gameObject.AddComponent<OpenXRActiveRuntimeSettings>();
            openXR.ActiveRuntimesDropdownContainer = runtimes.gameObject;
            openXR.ActiveRuntimesDropdown = Dropdown(runtimes, -30f);

            // A 60-high field at -430, leaving room for one row of toggles at -28.
            RectTransform language = Field(panel, "Language", "SETTINGS_LANGUAGE", -430f, 60f);
            var radio = language.gameObject.AddComponent<RadioButtonGroup>();
            // The index of each code matches its toggle's order, and the radio group reports that
            // index. English, index 0, is the toggle switched on.
            string[] codes = { "en", "ru" };
            for (int i = 0; i < codes.Length; i++)
                UiKit.Toggle(language, codes[i], i == 0 ? "English" : "Русский", TopLeft, new Vector2(10f + 135f * i, -28f), new Vector2(125f, 26f), i == 0);
            radio.ValueChanged = new UnityEventInt();
            // The assignment stores the code in Settings.Instance.Language, and its value, the
            // same code, goes to ChangeLanguage. Index 1 gives "ru". An index outside 0..1 would
            // throw in the array lookup.
            radio.ValueChanged.AddListener(i => LanguageManager.Instance.ChangeLanguage(Evvavo.Settings.Instance.Language = codes[i]));
            panel.gameObject.SetActive(false);
        }

        /// <summary>The canvas shown outside edit mode with the mode buttons, the headset warning, the VR starter logo and the XR widget.</summary>
        private static GameObject VrCanvas()
        {
            // The VR canvas sorts at 5, below every other overlay.
            Canvas canvas = RootCanvas("VrCanvas", 5);
            _vrCanvas = canvas.gameObject.AddComponent<VrCanvasView>();
            // A 280×200 root offset 10 from the bottom-left corner.
            RectTransform root = UiKit.Rect(canvas.transform, "Root", new Vector2(0f, 0f), new Vector2(10f, 10f), new Vector2(280f, 200f));
            Player.SetField(_vrCanvas, "Root", root.gameObject);
            // Each tuple holds the VrCanvasView field name, the target word Join maps, the
            // localization key and the row index.
            foreach (var (field, target, key, i) in new[] { ("SaveButton", "save", "SAVE", 0), ("VrModeButton", "vr", "MULTIPLAYER_VR", 1),
                         ("DesktopEditorModeButton", "editor", "MENU_DESKTOP_EDITOR", 2), ("DesktopPlayerModeButton", "player", "MULTIPLAYER_DESKTOP", 3) })
            {
                // The object's name drops "Button" (SaveButton becomes Save). Rows fall at 0, -40,
                // -80 and -120, with 34-high buttons leaving 6-pixel gaps.
                Button button = UiKit.Button(root, field.Replace("Button", ""), "", TopLeft, new Vector2(0f, -40f * i), new Vector2(200f, 34f));
                Localized(button.GetComponentInChildren<TMP_Text>(true), key);
                Player.SetField(_vrCanvas, field, button);
                // Recorded so Join can add the editor action once the controller exists.
                EditorButtons.Add((button, target));
            }
            // The headset check sits 80 above the root's top-left corner, outside the root's box.
            RectTransform headset = UiKit.Rect(root, "HeadsetCheck", TopLeft, new Vector2(0f, 80f), new Vector2(400f, 60f));
            var warning = headset.gameObject.AddComponent<HeadsetNotFoundWarning>();
            RectTransform warningRoot = Panel(headset, "Warning", Center, Vector2.zero, new Vector2(400f, 60f), Dark);
            TMP_Text warningText = Localized(UiKit.Label(warningRoot, "", 20f), "HEADSET_NOT_FOUND");
            // The text must be a raycast target to receive pointer events, which the added
            // TextMeshProLink handles.
            warningText.raycastTarget = true;
            warningText.gameObject.AddComponent<TextMeshProLink>();
            Player.SetField(warning, "WarningRoot", warningRoot.gameObject);

            // A 120×40 logo in the root's top-right corner, with a bare Animator beside its
            // manager.
            RectTransform logo = UiKit.Rect(root, "StarterEditionVrLogo", new Vector2(1f, 1f), Vector2.zero, new Vector2(120f, 40f));
            UiKit.Image(logo, Color.white, UiKit.Blank("starter-edition-logo"));
            logo.gameObject.AddComponent<Animator>();
            logo.gameObject.AddComponent<StarterEditionVrLogoManager>();

            // A 360×40 panel 60 below the canvas top.
            RectTransform xr = Panel(canvas.transform, "XRInitialization", Top, new Vector2(0f, -60f), new Vector2(360f, 40f), Dark);
            // The label is shifted 20 right, leaving the panel's left part to the spinner at -160.
            Player.SetField(xr.gameObject.AddComponent<EvvavoXRInitialization>(), "_label", UiKit.Text(xr, "Label", "", Center, new Vector2(20f, 0f), new Vector2(300f, 30f)));
            Spin(Spinner(xr, new Vector2(-160f, 0f)));
            return canvas.gameObject;
        }

        /// <summary>
        /// Turns the icon about Vector3.forward, the UI's screen-normal axis, at a speed of -180.
        /// </summary>
        private static void Spin(RectTransform icon)
        {
            var spin = icon.gameObject.AddComponent<RotationController>();
            spin.Axis = Vector3.forward;
            spin.Speed = -180f;
        }

        private static RectTransform Spinner(Transform parent, Vector2 pos)
        {
            // A 32-pixel "spinner" image centred on pos.
            RectTransform icon = UiKit.Rect(parent, "Spinner", Center, pos, new Vector2(32f, 32f));
            UiKit.Image(icon, Color.white, UiKit.Blank("spinner"));
            return icon;
        }

        private static GameObject Loading()
        {
            // The loading screen sorts at 200, above every other overlay.
            Canvas canvas = RootCanvas("LoadingScreen", 200);
            var screen = canvas.gameObject.AddComponent<LoadingScreen>();
            RectTransform panel = UiKit.Fill(canvas.transform, "Panel");
            UiKit.Image(panel, new Color(0.08f, 0.08f, 0.08f));
            // LoadingScreen receives its parts under the named fields.
            Player.SetField(screen, "loadingScreenPanel", panel.gameObject);
            // The Evvavo logo and the custom logo occupy the same 300×120 spot, 120 above centre.
            RectTransform logo = UiKit.Rect(panel, "Logo", Center, new Vector2(0f, 120f), new Vector2(300f, 120f));
            Player.SetField(screen, "_evvavoLogo", UiKit.Image(logo, Color.white, UiKit.Blank("logo")));
            RectTransform custom = UiKit.Rect(panel, "CustomLogo", Center, new Vector2(0f, 120f), new Vector2(300f, 120f));
            Player.SetField(screen, "_customLogo", UiKit.Image(custom, Color.white, UiKit.Blank("custom-logo")));
            Player.SetField(screen, "progressBar", UiKit.Slider(panel, "Progress", Center, new Vector2(0f, -20f), new Vector2(600f, 16f)));
            Player.SetField(screen, "progressLabel", UiKit.Text(panel, "ProgressLabel", "", Center, new Vector2(0f, -50f), new Vector2(100f, 24f)));
            Player.SetField(screen, "_progressStatusLabel", Localized(UiKit.Text(panel, "Status", "", Center, new Vector2(0f, -80f), new Vector2(600f, 24f)), "LOADING_PROJECT"));
            Spin(Spinner(panel, new Vector2(0f, -130f)));
            // The configuration list sits directly under the canvas, outside Panel, and starts
            // inactive.
            RectTransform configs = UiKit.Rect(canvas.transform, "ConfigurationList", Center, Vector2.zero, new Vector2(600f, 400f));
            configs.gameObject.SetActive(false);
            Player.SetField(screen, "configListPanel", configs.gameObject);
            return canvas.gameObject;
        }

        /// <summary>An overlay canvas with a spinning icon; the overlay shows and hides its canvas.</summary>
        private static GameObject Overlay<T>(string name, bool shown) where T : MonoBehaviour
        {
            // All three overlays share order 150. When not shown, only the Canvas component is
            // disabled; the object stays active, so its components still run.
            Canvas canvas = RootCanvas(name, 150);
            canvas.enabled = shown;
            UiKit.Image(UiKit.Fill(canvas.transform, "Dim"), new Color(0f, 0f, 0f, 0.3f));
            // These spinners get a LoadingOverlayIcon and no RotationController.
            Spinner(canvas.transform, Vector2.zero).gameObject.AddComponent<LoadingOverlayIcon>();
            // The overlay component T receives its own canvas under "_canvas".
            Player.SetField(canvas.gameObject.AddComponent<T>(), "_canvas", canvas);
            return canvas.gameObject;
        }

        private static GameObject StarterEdition()
        {
            // The starter edition canvas sorts at 20 and holds a 160×40 logo in its bottom-left
            // corner with a localized label.
            Canvas canvas = RootCanvas("StarterEditionCanvas", 20);
            _starterLogo = canvas.gameObject.AddComponent<StarterEditionDesktopLogoManager>();
            RectTransform logo = UiKit.Rect(canvas.transform, "StarterEditionLogo", new Vector2(0f, 0f), Vector2.zero, new Vector2(160f, 40f));
            UiKit.Image(logo, Color.white, UiKit.Blank("starter-edition-logo"));
            Localized(UiKit.Label(logo, ""), "STARTER_EDITION");
            Player.SetField(_starterLogo, "_starterEditionLogo", logo.gameObject);
            return canvas.gameObject;
        }

        /// <summary>The application's handlers: clean-up on quit, the Alt notice, no fullscreen, DPI scaling, hiding canvases in a small window.</summary>
        private static GameObject Handlers()
        {
            // The handlers share one inactive "Application" object.
            var go = new GameObject("Application");
            go.SetActive(false);
            go.AddComponent<FinalizeProjectHandler>();
            go.AddComponent<AltPressedNotifier>();
            var fullscreen = go.AddComponent<FullscreenDisabler>();
            // Reads the Windowed button that Menu stored, so Menu must run first.
            fullscreen.FullScreenButton = _fullScreenButton.gameObject;
            _fullScreenButton.onClick.AddListener(fullscreen.ForbidFullscreen);
            // Both components are stored for Join, which fills their scaler and canvas arrays.
            _dpiScaler = go.AddComponent<CanvasDPIScaler>();
            _canvasHider = go.AddComponent<MinimizedWindowCanvasHider>();
            return go;
        }
    }
}
