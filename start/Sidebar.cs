// The start: the editor scene's left sidebar (object library, hierarchy, resource library, resizable) and the library windows.
using System;
using System.Collections.Generic;
using System.Reflection;
using Battlehub.UIControls;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.Handlers;
using Evvavo.DesktopEditor.UI;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace Evvavo.Start
{
    /// <summary>
    /// Builds the left sidebar and the library windows in two phases. Build creates the parts and
    /// keeps the managers and windows in static fields. Join later hands them the editor controller
    /// and its components. Join depends on Build having set _objects, _resources, _notices,
    /// _paidWindow and _versionWindow.
    /// </summary>
    internal static class Sidebar
    {
        private static readonly Vector2 TopLeft = new Vector2(0f, 1f), Middle = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Panel is the sidebar and window background. Row fills tiles, rows and the resize edge.
        /// RowAccent is the missing windows' alternate row colour.
        /// </summary>
        private static readonly Color Panel = new Color(0.16f, 0.16f, 0.16f), Row = new Color(0.2f, 0.2f, 0.2f), RowAccent = new Color(0.24f, 0.24f, 0.24f);

        private static EditorObjectLibraryManager _objects;
        private static EditorResourceLibraryManager _resources;
        /// <summary>
        /// The refresh notices of the library tab (index 0) and the resources tab (index 1). The
        /// builders read them by these indices.
        /// </summary>
        private static LibraryRefreshNotification[] _notices;
        /// <summary>
        /// The paid-object window; Join gives it to the editor's spawn manager.
        /// </summary>
        private static GameObject _paidWindow;
        /// <summary>
        /// The object-versions window that Join's button listener opens.
        /// </summary>
        private static ObjectVersionWindow _versionWindow;

        /// <summary>
        /// The tile and row templates go under this inactive object, so they stay inactive until
        /// copied.
        /// </summary>
        internal static void Build(List<GameObject> roots)
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            // The sidebar canvas sorts at 1 and, like every canvas from Canvas, goes under the
            // editor UI.
            Canvas canvas = Canvas("LeftSidebar", 1);
            // A 320×1000 panel hanging from 40 below the top-left corner.
            RectTransform panel = UiKit.Rect(canvas.transform, "Panel", TopLeft, new Vector2(0f, -40f), new Vector2(320f, 1000f));
            UiKit.Image(panel, Panel);

            // A 32-high tab bar across the panel top. Each tab root fills the panel below it.
            RectTransform tabPanel = UiKit.Rect(panel, "Tabs", TopLeft, Vector2.zero, new Vector2(320f, 32f));
            RectTransform library = Tab(panel, "Library"), hierarchy = Tab(panel, "Hierarchy"), resources = Tab(panel, "Resources");
            var tabs = panel.gameObject.AddComponent<LeftSidebarTabs>();
            Player.SetField(tabs, "_tabPanel", tabPanel);
            // Tab buttons are 106 wide at x 0, 106 and 212, spanning 318 of the 320-pixel panel.
            Player.SetField(tabs, "_prefabsTabButton", TabButton(tabPanel, "Objects", "LIBRARY_OBJECTS", 0));
            Player.SetField(tabs, "_hierarchyTabButton", TabButton(tabPanel, "Hierarchy", "SCENE_OBJECTS", 1));
            Player.SetField(tabs, "_resourcesTabButton", TabButton(tabPanel, "Resources", "RESOURCES_OBJECTS", 2));
            Player.SetField(tabs, "_prefabsRoot", library.gameObject);
            Player.SetField(tabs, "_hierarchyRoot", hierarchy.gameObject);
            Player.SetField(tabs, "_resourcesRoot", resources.gameObject);

            // The right edge drags the panel's width.
            RectTransform edge = UiKit.Rect(panel, "ResizeEdge", new Vector2(1f, 0.5f), Vector2.zero, new Vector2(6f, 1000f));
            // The side view resizes the panel between 240 and 640 wide, colouring the edge Row
            // normally and blue on hover.
            var side = edge.gameObject.AddComponent<SidePanelView>();
            RectTransform reopen = UiKit.Rect(edge, "Reopen", Middle, Vector2.zero, new Vector2(6f, 40f));
            Player.SetField(side, "_panelRect", panel);
            Player.SetField(side, "_alignment", SpriteAlignment.LeftCenter);
            Player.SetField(side, "_minWidth", 240f);
            Player.SetField(side, "_maxWidth", 640f);
            Player.SetField(side, "_images", new[] { UiKit.Image(edge, Row) });
            Player.SetField(side, "_toggleButton", reopen.gameObject);
            Player.SetField(side, "_normalColor", Row);
            Player.SetField(side, "_hoverColor", new Color(0.3f, 0.5f, 0.9f));

            // The notices are created before the builders, which attach them by index. Library
            // comes first, resources second.
            _notices = new[] { Notice(library), Notice(resources) };
            BuildLibrary(library, prefabs.transform);
            BuildHierarchy(hierarchy, prefabs.transform);
            BuildResources(resources, prefabs.transform);
            // BuildWindows reads _objects and _resources, so it runs after BuildLibrary and
            // BuildResources.
            BuildWindows(roots, prefabs.transform);
        }

        /// <summary>A canvas of the editor's panels (under the editor object: the hierarchy finds its editor among its parents).</summary>
        private static Canvas Canvas(string name, int sortingOrder)
        {
            // The canvas is activated and re-parented under EditorScene.EditorUI, keeping its
            // local layout.
            Canvas canvas = UiKit.Canvas(name, sortingOrder);
            canvas.gameObject.SetActive(true);
            canvas.transform.SetParent(EditorScene.EditorUI, false);
            return canvas;
        }

        /// <summary>The managers get the editor's, the paid-object window the spawner's, and the toolbar's version button the versions window.</summary>
        internal static void Join()
        {
            var editor = EditorScene.Find<EditorController>();
            _objects.EditorController = editor;
            _resources.EditorController = editor;
            // Each notice gets the EditorLibraryManager on the controller's object.
            foreach (LibraryRefreshNotification notice in _notices) Player.SetField(notice, "_editorLibraryManager", editor.GetComponent<EditorLibraryManager>());
            editor.GetComponent<EditorSpawnManager>().SpawnPaidObjectWindow = _paidWindow;
            // The version button calls the window's ShowWindow, as a scene's persistent call reaches a non-public method.
            var checker = EditorScene.Find<ToolbarVersionButtonUpdateChecker>();
            // ShowWindow is non-public, so it is looked up by reflection with instance and
            // non-public flags.
            MethodInfo show = typeof(ObjectVersionWindow).GetMethod("ShowWindow", BindingFlags.Instance | BindingFlags.NonPublic);
            // The listener is added only when the checker exists and carries a Button.
            if (checker && checker.GetComponent<Button>()) checker.GetComponent<Button>().onClick.AddListener(() => show.Invoke(_versionWindow, null));
        }

        /// <summary>
        /// The tab root fills the panel, with its top edge pulled 32 down below the tab bar. It
        /// starts inactive; only BuildLibrary turns its tab on.
        /// </summary>
        private static RectTransform Tab(RectTransform panel, string name)
        {
            RectTransform root = UiKit.Fill(panel, name);
            root.offsetMax = new Vector2(0f, -32f);
            root.gameObject.SetActive(false);
            return root;
        }

        private static Button TabButton(RectTransform tabPanel, string name, string key, int index)
        {
            Button button = UiKit.Button(tabPanel, name, "", TopLeft, new Vector2(index * 106f, 0f), new Vector2(106f, 32f));
            Localized(button.GetComponentInChildren<TMP_Text>(true), key);
            return button;
        }

        private static void Localized(TMP_Text text, string key) => text.gameObject.AddComponent<LocalizedTextMeshPro>().localizedKey = key;

        /// <summary>
        /// A 304-wide filter 8 in from the top-left, leaving 8 pixels on each side of the 320-wide
        /// tab.
        /// </summary>
        private static TMP_InputField Filter(RectTransform root) => UiKit.Input(root, "Filter", "", TopLeft, new Vector2(8f, -8f), new Vector2(304f, 28f));

        /// <summary>
        /// The list starts 44 down, below the filter's 8 + 28 pixels plus an 8-pixel gap. It is 852
        /// high.
        /// </summary>
        private static ScrollRect List(RectTransform root) => UiKit.Scroll(root, "Scroll", TopLeft, new Vector2(0f, -44f), new Vector2(320f, 852f));

        /// <summary>"label: count" at the bottom of a tab.</summary>
        private static void Status(RectTransform root, RectTransform content, string listType)
        {
            TextMeshProUGUI label = UiKit.Text(root, "Status", "", Vector2.zero, new Vector2(8f, 4f), new Vector2(304f, 20f), 12f);
            var status = label.gameObject.AddComponent<ObjectListStatus>();
            Player.SetField(status, "_content", content);
            Player.SetField(status, "_label", label);
            // ListType is a non-public enum nested in ObjectListStatus. The name is parsed into
            // it, so a name that isn't one of its members throws.
            Player.SetField(status, "_listType", Enum.Parse(typeof(ObjectListStatus).GetNestedType("ListType", BindingFlags.NonPublic), listType));
        }

        /// <summary>The notice that the server's library changed, with its button that reloads the libraries.</summary>
        private static LibraryRefreshNotification Notice(RectTransform root)
        {
            // A 40-high bar 28 above the tab's bottom, over the status line. It starts hidden.
            RectTransform rt = UiKit.Rect(root, "RefreshNotice", Vector2.zero, new Vector2(0f, 28f), new Vector2(320f, 40f));
            UiKit.Image(rt, new Color(0.3f, 0.3f, 0.1f));
            Localized(UiKit.Text(rt, "Text", "", TopLeft, new Vector2(8f, -4f), new Vector2(220f, 32f), 12f), "LIBRARY_CHANGED");
            var notice = rt.gameObject.AddComponent<LibraryRefreshNotification>();
            Button refresh = UiKit.Button(rt, "Refresh", "", new Vector2(1f, 0.5f), new Vector2(-8f, 0f), new Vector2(80f, 28f));
            Localized(refresh.GetComponentInChildren<TMP_Text>(true), "LIBRARY_REFRESH");
            refresh.onClick.AddListener(notice.RefreshLibrary);
            rt.gameObject.SetActive(false);
            return notice;
        }

        private static void BuildLibrary(RectTransform root, Transform prefabs)
        {
            // A 96×112 tile template under the prefabs: a 96-square art area over a 16-high text
            // line.
            RectTransform tile = UiKit.Rect(prefabs, "LibraryObject", TopLeft, Vector2.zero, new Vector2(96f, 112f));
            UiKit.Image(tile, Row);
            var preview = tile.gameObject.AddComponent<LibraryObjectPreview>();
            // The icon fills the Art rect, whose CanvasGroup the preview keeps.
            preview.IconCanvasGroup = UiKit.Add<CanvasGroup>(UiKit.Rect(tile, "Art", TopLeft, Vector2.zero, new Vector2(96f, 96f)));
            preview.Icon = UiKit.Add<RawImage>(UiKit.Fill(preview.IconCanvasGroup.transform, "Icon"));
            preview.Text = UiKit.Text(tile, "Text", "", Vector2.zero, Vector2.zero, new Vector2(96f, 16f), 11f);
            // The lock icon sits in the top-right corner and starts hidden.
            preview.LockedImage = UiKit.Image(UiKit.Rect(tile, "Locked", new Vector2(1f, 1f), Vector2.zero, new Vector2(24f, 24f)), Color.white, UiKit.Blank("lock"));
            preview.LockedImage.gameObject.SetActive(false);
            tile.gameObject.AddComponent<ButtonPreviewObjectHandler>();
            // ListedItem names each tile after its text and places it in a grid.
            ListedItem.Add(tile, preview.Text);

            var manager = root.gameObject.AddComponent<EditorObjectLibraryManager>();
            manager.ObjectFilter = Filter(root);
            manager.Scroll = List(root);
            manager.ViewportContent = manager.Scroll.content.gameObject;
            manager.IconPrefab = tile.gameObject;
            manager.LibraryRefreshNotification = _notices[0];
            Status(root, manager.Scroll.content, "LibraryObjects");
            // The library tab is the only tab turned on here; hierarchy and resources stay
            // inactive.
            root.gameObject.SetActive(true);
            _objects = manager;
        }

        /// <summary>The scene tree: a tree view over a scroll view, its row prefab with expander, icon, rename field and type.</summary>
        private static void BuildHierarchy(RectTransform root, Transform prefabs)
        {
            // The hierarchy scrolls both ways. A 10-high horizontal bar along the bottom keeps 2
            // pixels of spacing.
            ScrollRect scroll = List(root);
            scroll.horizontal = true;
            RectTransform bar = UiKit.Rect(scroll.transform, "Scrollbar Horizontal", Vector2.zero, Vector2.zero, new Vector2(320f, 10f));
            UiKit.Image(bar, Row);
            scroll.horizontalScrollbar = UiKit.Add<Scrollbar>(bar);
            scroll.horizontalScrollbarSpacing = 2f;

            // A 24-high row template with a transparent image, inactive under the prefabs.
            RectTransform row = UiKit.Rect(prefabs, "Item", TopLeft, Vector2.zero, new Vector2(320f, 24f));
            UiKit.Image(row, new Color(1f, 1f, 1f, 0f));
            row.gameObject.SetActive(false);
            var item = row.gameObject.AddComponent<TreeViewItem>();
            RectTransform expander = UiKit.Rect(row, "Expander", Vector2.zero, Vector2.zero, new Vector2(16f, 16f));
            UiKit.Image(expander, Color.white, UiKit.Blank("expander"));
            item.Expander = UiKit.Add<Toggle>(expander);
            item.Icon = UiKit.Image(UiKit.Rect(row, "Icon", Vector2.zero, Vector2.zero, new Vector2(24f, 24f)), Color.white);
            item.IconLayoutElement = item.Icon.gameObject.AddComponent<LayoutElement>();
            RectTransform name = UiKit.Rect(row, "Name", Vector2.zero, Vector2.zero, new Vector2(120f, 24f));
            TextMeshProUGUI text = UiKit.Text(name, "Text", "", Vector2.zero, Vector2.zero, new Vector2(120f, 24f));
            // The text must take raycasts so clicks reach the name's input field.
            text.raycastTarget = true;
            UiKit.Add<TMP_SelectionCaret>(UiKit.Fill(name, "Caret"));
            // The edit background starts hidden.
            UiKit.Image(UiKit.Fill(name, "EditBackground"), Row).gameObject.SetActive(false);
            item.Name = UiKit.Add<HierarchyInputField>(name);
            // The input field edits the same text that shows the name.
            item.Name.textComponent = text;
            UiKit.Add<HierarchyInputFieldHandler>(name);
            item.Type = UiKit.Text(row, "Type", "", Vector2.zero, Vector2.zero, new Vector2(120f, 24f), 12f);

            // The tree view sits on the scroll object and copies the row template for each item.
            var tree = scroll.gameObject.AddComponent<TreeView>();
            tree.ItemContainerPrefab = row.gameObject;
            var handler = root.gameObject.AddComponent<HierarchyHandler>();
            Player.SetField(handler, "_filterInputField", Filter(root));
            Player.SetField(handler, "_treeView", tree);
            Status(root, scroll.content, "SceneObjects");
        }

        private static void BuildResources(RectTransform root, Transform prefabs)
        {
            RectTransform tile = UiKit.Rect(prefabs, "Resource", TopLeft, Vector2.zero, new Vector2(96f, 112f));
            UiKit.Image(tile, Row);
            var preview = tile.gameObject.AddComponent<LibraryResourcePreview>();
            preview.Image = UiKit.Image(UiKit.Rect(tile, "Image", TopLeft, Vector2.zero, new Vector2(96f, 96f)), Color.white);
            preview.Text = UiKit.Text(tile, "Text", "", Vector2.zero, Vector2.zero, new Vector2(96f, 16f), 11f);
            // The type badge is a 20-pixel image in the tile's top-right corner.
            Player.SetField(preview, "TypeImage", UiKit.Image(UiKit.Rect(tile, "Type", new Vector2(1f, 1f), Vector2.zero, new Vector2(20f, 20f)), Color.white));
            // Each type gets a blank sprite under "<Type>Icon", for example "PictureIcon".
            foreach (string icon in new[] { "Picture", "Model", "Text", "Audio", "Video" }) Player.SetField(preview, icon + "Icon", UiKit.Blank(icon.ToLowerInvariant()));
            tile.gameObject.AddComponent<ButtonPreviewResourceHandler>();
            ListedItem.Add(tile, preview.Text);

            var manager = root.gameObject.AddComponent<EditorResourceLibraryManager>();
            manager.Filter = Filter(root);
            manager.Scroll = List(root);
            manager.ViewportContent = manager.Scroll.content.gameObject;
            manager.IconPrefab = tile.gameObject;
            manager.LibraryRefreshNotification = _notices[1];

            // A 38-high banner at -44, the same height as the list's top.
            RectTransform banner = UiKit.Rect(root, "ResourcesMissing", TopLeft, new Vector2(0f, -44f), new Vector2(320f, 38f));
            var missing = banner.gameObject.AddComponent<EditorUIResourcesMissing>();
            missing.ResourcesMissingMessage = UiKit.Text(banner, "Message", "", TopLeft, new Vector2(8f, 0f), new Vector2(304f, 32f), 12f);
            missing.ScrollViewRect = (RectTransform)manager.Scroll.transform;
            missing.localizedKeyBase = "RESOURCES_MISSING";
            missing.localizedKeyImage = "RESOURCE_IMAGE";
            missing.localizedKeyModel = "RESOURCE_MODEL";
            missing.localizedKeyAudio = "RESOURCE_AUDIO";
            missing.localizedKeyVideo = "RESOURCE_VIDEO";
            // The library manager holds the banner, which gets the scroll view's rect and its
            // localization keys.
            manager.ResourcesMissing = missing;
            Status(root, manager.Scroll.content, "Resources");
            _resources = manager;
        }

        /// <summary>A missing-items window: description or success line, the list, and its row prefab (texts named as its fields).</summary>
        private static void MissingWindow(Transform prefabs, UIMissingWindow window, string key, Type rowType, params string[] texts)
        {
            // The window's frame and close button. The title gets DraggableWindowBorder and takes
            // raycasts, so it can be dragged.
            Frame((RectTransform)window.transform, key, out Button close, out RectTransform frame);
            frame.Find("Title").gameObject.AddComponent<DraggableWindowBorder>().GetComponent<TMP_Text>().raycastTarget = true;
            // Both lines share one spot at -36. Their keys are the window key plus a suffix, for
            // example "MISSING_OBJECTS_LIST".
            GameObject Line(string name, string suffix)
            {
                TextMeshProUGUI text = UiKit.Text(frame, name, "", TopLeft, new Vector2(12f, -36f), new Vector2(396f, 20f), 12f);
                Localized(text, key + suffix);
                return text.gameObject;
            }

            // A 404×32 row template named after its type, the same width as the list.
            RectTransform row = UiKit.Rect(prefabs, rowType.Name, TopLeft, Vector2.zero, new Vector2(404f, 32f));
            Component item = row.gameObject.AddComponent(rowType);
            Player.SetField(item, "_background", UiKit.Image(row, Row));
            Player.SetField(item, "_icon", UiKit.Add<RawImage>(UiKit.Rect(row, "Icon", new Vector2(0f, 0.5f), new Vector2(4f, 0f), new Vector2(24f, 24f))));
            for (int i = 0; i < texts.Length; i++)
                Player.SetField(item, texts[i], UiKit.Text(row, char.ToUpper(texts[i][1]) + texts[i].Substring(2), "", new Vector2(0f, 0.5f), new Vector2(36f + i * 170f, 0f), new Vector2(160f, 24f), 12f));
            Player.SetField(item, "_moveToObjectButton", UiKit.Button(row, "Focus", ">", new Vector2(1f, 0.5f), new Vector2(-4f, 0f), new Vector2(28f, 24f)));
            // Child 0 is the icon, so child 1 is the first text, whose content names the row.
            ListedItem.Add(row, row.GetChild(1).GetComponent<TMP_Text>());

            Player.SetField(window, "_listItemPrimaryColor", Row);
            Player.SetField(window, "_listItemAccentColor", RowAccent);
            // A 1×1 texture serves as the default object icon.
            Player.SetField(window, "_defaultObjectIcon", new Texture2D(1, 1) { name = "object" });
            // A 404×292 list at (8, -60), below the description lines.
            Player.SetField(window, "_scrollRect", UiKit.Scroll(frame, "List", TopLeft, new Vector2(8f, -60f), new Vector2(404f, 292f)));
            Player.SetField(window, "_root", frame.gameObject);
            Player.SetField(window, "_exitButton", close);
            Player.SetField(window, "_description", Line("Description", "_LIST"));
            Player.SetField(window, "_successDescription", Line("Success", "_NONE"));
            // The row's component, not its object, is the list item prefab.
            Player.SetField(window, "_listItemPrefab", item);
        }

        /// <summary>A window's frame: its title and close button.</summary>
        private static void Frame(RectTransform window, string titleKey, out Button close, out RectTransform frame)
        {
            // The frame fills the window. The title is the window's width minus 60 pixels, which
            // keeps it clear of the 24-pixel close button 8 in from the top-right.
            frame = UiKit.Fill(window, "Frame");
            UiKit.Image(frame, Panel);
            Localized(UiKit.Text(frame, "Title", "", TopLeft, new Vector2(12f, -8f), new Vector2(window.sizeDelta.x - 60f, 24f), 16f), titleKey);
            close = UiKit.Button(frame, "Close", "X", new Vector2(1f, 1f), new Vector2(-8f, -8f), new Vector2(24f, 24f));
        }

        /// <summary>
        /// A rect centred at offset "at" with the given size, carrying a new component T.
        /// </summary>
        private static T Window<T>(Transform canvas, string name, Vector2 at, Vector2 size) where T : Component
            => UiKit.Add<T>(UiKit.Rect(canvas, name, Middle, at, size));

        private static void BuildWindows(List<GameObject> roots, Transform prefabs)
        {
            // The windows canvas sorts at 20, above the sidebar.
            Canvas canvas = Canvas("Windows", 20);
            // Two 420-wide windows centred at -220 and 220, leaving a 20-pixel gap between them.
            var objects = Window<UIMissingObjectsWindow>(canvas.transform, "MissingObjects", new Vector2(-220f, 0f), new Vector2(420f, 360f));
            MissingWindow(prefabs, objects, "MISSING_OBJECTS", typeof(DeleteObjectListItem), "_objectName");
            // Each handler lives on its own inactive root object.
            Player.SetField(objects, "_deletedObjectHandler", Handler<DeletedObjectHandler>(roots));
            Player.SetField(objects, "_editorLibraryManager", _objects);
            var resources = Window<UIMissingResourcesWindow>(canvas.transform, "MissingResources", new Vector2(220f, 0f), new Vector2(420f, 360f));
            MissingWindow(prefabs, resources, "MISSING_RESOURCES", typeof(DeletedResourceListItem), "_objectName", "_propertyName");
            Player.SetField(resources, "_deletedResourceHandler", Handler<DeletedResourceHandler>(roots));
            Player.SetField(resources, "_editorLibraryManager", _resources);

            // The object-versions page in the embedded browser; the window hides itself when it wakes.
            _versionWindow = Window<ObjectVersionWindow>(canvas.transform, "ObjectVersions", Vector2.zero, new Vector2(784f, 720f));
            Frame((RectTransform)_versionWindow.transform, "OBJECT_VERSIONS", out Button closeVersions, out RectTransform versions);
            // A 768×660 browser at (8, -44), leaving 8-pixel margins across the 784-wide window.
            Player.SetField(_versionWindow, "_browser", UiKit.Add<Browser>(UiKit.Rect(versions, "Browser", TopLeft, new Vector2(8f, -44f), new Vector2(768f, 660f))));
            closeVersions.onClick.AddListener(_versionWindow.HideWindow);

            // A paid object dragged in the starter edition opens this; it offers the licence shop.
            var paid = Window<SpawnPaidWindow>(canvas.transform, "PaidObject", Vector2.zero, new Vector2(420f, 180f));
            Frame((RectTransform)paid.transform, "PAID_OBJECT", out Button closePaid, out RectTransform paidFrame);
            Localized(UiKit.Text(paidFrame, "Text", "", TopLeft, new Vector2(12f, -40f), new Vector2(396f, 80f), 13f), "PAID_OBJECT_TEXT");
            Button buy = UiKit.Button(paidFrame, "Buy", "", new Vector2(0.5f, 0f), new Vector2(0f, 12f), new Vector2(160f, 32f));
            Localized(buy.GetComponentInChildren<TMP_Text>(true), "PAID_OBJECT_BUY");
            // The buy button calls the window's OpenLicenses.
            buy.onClick.AddListener(paid.OpenLicenses);
            _paidWindow = paid.gameObject;
            // Close hides the window, and it starts hidden. Join hands the same object to the
            // spawn manager.
            closePaid.onClick.AddListener(() => _paidWindow.SetActive(false));
            _paidWindow.SetActive(false);
        }

        /// <summary>A handler of the library's removals: an object of its own at the scene's top.</summary>
        private static T Handler<T>(List<GameObject> roots) where T : Component
        {
            // An inactive object named after T, added to the roots, with T added to it.
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            roots.Add(go);
            return go.AddComponent<T>();
        }
    }

    /// <summary>
    /// The host's handle on an item the editor lists (library tiles, window rows): the item takes the name its text shows,
    /// so that actions can name it, and sits in a grid by its place among its siblings, as the scene's grid layout places it.
    /// </summary>
    internal sealed class ListedItem : MonoBehaviour
    {
        /// <summary>
        /// The text whose content becomes the object's name.
        /// </summary>
        public TMP_Text Text;

        internal static void Add(RectTransform item, TMP_Text text) => item.gameObject.AddComponent<ListedItem>().Text = text;

        /// <summary>
        /// Runs every frame. It renames the item from its text, then places it by sibling index in
        /// a grid that fills the parent's width. Example: a 320-wide parent with 96-wide tiles
        /// gives 3 columns, so index 4 is column 1, row 1, at (96, -112).
        /// </summary>
        private void LateUpdate()
        {
            // An empty text keeps the current name.
            if (Text.text.Length > 0) name = Text.text;
            var rt = (RectTransform)transform;
            // An item without a RectTransform parent is not placed.
            if (!(rt.parent is RectTransform parent)) return;
            Vector2 size = rt.sizeDelta;
            // Max(1, …) keeps at least one column when the parent is narrower than the item, which
            // also prevents division by zero below. A 404-wide row in a 404-wide list gives one
            // column, a plain vertical list.
            int columns = Mathf.Max(1, (int)(parent.rect.width / size.x)), index = rt.GetSiblingIndex();
            // Top-left anchors and pivot make the anchored position the offset of the item's
            // top-left corner from the parent's.
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0f, 1f);
            rt.anchoredPosition = new Vector2(index % columns * size.x, -(index / columns) * size.y);
            // Rows are rounded up. With 7 children in 3 columns, (7 + 2) / 3 = 3 rows, or 336 for
            // 112-high tiles.
            float height = (parent.childCount + columns - 1) / columns * size.y;
            // The parent's height only grows to fit; it never shrinks here.
            if (parent.sizeDelta.y < height) parent.sizeDelta = new Vector2(parent.sizeDelta.x, height);
        }
    }
}
