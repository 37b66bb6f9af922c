using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Battlehub.UIControls;
using Evvavo;
using Evvavo.Data;
using Evvavo.Desktop;
using Evvavo.DesktopEditor.Commands;
using SmartLocalization;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The hierarchy's rows (tree view rows with the project's rename field) and localized popup texts.</summary>
    public class Hierarchy
    {
        private const string Content = "/Canvas/Tree/Viewport/Content/";
        private readonly Transform _canvas;

        public Hierarchy()
        {
            GameStateData.ClearAllData();
            Player.Reset();
            _canvas = new GameObject("Canvas", typeof(Canvas)).transform;
        }

        private static RectTransform Rect(string name, Transform parent, Vector2 size, params Type[] components)
        {
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rt.SetParent(parent, false);
            rt.sizeDelta = size;
            foreach (Type c in components) rt.gameObject.AddComponent(c);
            return rt;
        }

        /// <summary>A tree view in a scroll view, its row prefab as the hierarchy's: expander, icon, rename field, type.</summary>
        private TreeView Tree()
        {
            RectTransform view = Rect("Tree", _canvas, new Vector2(300f, 240f));
            view.gameObject.SetActive(false);
            var scroll = view.gameObject.AddComponent<ScrollRect>();
            scroll.viewport = Rect("Viewport", view, new Vector2(300f, 240f));
            scroll.content = Rect("Content", scroll.viewport, new Vector2(300f, 0f));
            scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0f, 1f);
            scroll.content.anchoredPosition = Vector2.zero;

            RectTransform row = Rect("Item", _canvas, new Vector2(300f, 24f), typeof(Image));
            row.gameObject.SetActive(false);
            var item = row.gameObject.AddComponent<TreeViewItem>();
            item.Expander = Rect("Expander", row, new Vector2(16f, 16f), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            item.Icon = Rect("Icon", row, new Vector2(24f, 24f), typeof(Image)).GetComponent<Image>();
            item.IconLayoutElement = item.Icon.gameObject.AddComponent<LayoutElement>();
            RectTransform name = Rect("Name", row, new Vector2(100f, 24f));
            Rect("Caret", name, Vector2.zero, typeof(TMP_SelectionCaret));
            Rect("EditBackground", name, Vector2.zero, typeof(Image)).gameObject.SetActive(false);
            item.Name = name.gameObject.AddComponent<HierarchyInputField>();
            item.Name.textComponent = Rect("Text", name, new Vector2(100f, 24f), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            item.Type = Rect("Type", row, new Vector2(100f, 24f), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();

            var tree = view.gameObject.AddComponent<TreeView>();
            tree.ItemContainerPrefab = row.gameObject;
            tree.ItemDataBinding += (s, e) =>
            {
                var o = (ObjectController)e.Item;
                e.TreeViewItem.Name.text = o.Name;
                e.ObjectController = o;
                e.HasChildren = o.Children.Count > 0;
            };
            tree.ItemExpanding += (s, e) => e.Children = ((ObjectController)e.Item).Children;
            view.gameObject.SetActive(true);
            return tree;
        }

        private static ObjectController Spawn(int id, string name, int? parentId = null)
            => ObjectController.Create(new GameObject(name), new SpawnInitParams { IdInstance = id, Name = name, ParentId = parentId });

        [Fact]
        public void SlowSecondClickRenamesTheRowsObjectAndADoubleClickDoesNot()
        {
            ObjectController lamp = Spawn(1, "Lamp");
            TreeView tree = Tree();
            tree.Items = new[] { lamp };
            int doubleClicks = 0;
            tree.ItemDoubleClick += (s, e) => doubleClicks++;

            Ui.Run($"click {Content}Lamp/Name\nclick {Content}Lamp/Name\n");
            Assert.Equal(1, doubleClicks);
            Assert.False(tree.GetTreeViewItem(lamp).Name.isFocused);
            Assert.Same(lamp, tree.SelectedItem);

            string dump = Ui.Run($"wait 0.5\nclick {Content}Lamp/Name\ntype {Content}Lamp/Name \"Red lamp\"\ndump\n");
            Assert.Equal("Red lamp", lamp.Name);
            Assert.Contains("Red lamp  [item level 0, selected]", dump);

            CommandsManager.Undo();
            Assert.Equal("Lamp", lamp.Name);
        }

        [Fact]
        public void DroppedRowsGoBeforeAfterOrIntoARowByWhereTheyFallAndNeverIntoThemselves()
        {
            ObjectController a = Spawn(1, "A"), b = Spawn(2, "B"), c = Spawn(3, "C", 2);
            TreeView tree = Tree();
            var drops = new List<string>();
            tree.ItemDrop += (s, e) => drops.Add(string.Join(",", e.DragItems.Cast<ObjectController>().Select(o => o.Name)) + " " + e.Action + " " + ((ObjectController)e.DropTarget).Name);
            tree.Items = new[] { a, b };
            tree.GetTreeViewItem(b).IsExpanded = true;
            Func<string> rows = () => string.Join(" ", Enumerable.Range(0, tree.ItemsCount).Select(tree.GetTreeViewItem).Select(r => r.ObjectController.Name + ":" + r.Level));
            Assert.Equal("A:0 B:0 C:1", rows());

            // Rows are 24 high from the top (y 660) of the view in the middle of the 1920x1080 screen, from x 810.
            Ui.Run($"drag {Content}B/Name to {Content}C/Name\ndrag {Content}C/Name to 900 658\n");
            Assert.Equal("C:0 A:0 B:0", rows());
            Ui.Run($"drag {Content}A/Name to 900 590\ndrag {Content}A/Name to {Content}C/Name\n");

            Assert.Equal(new[] { "C SetPrevSibling A", "A SetNextSibling B", "A SetLastChild C" }, drops);
            Assert.Equal("C:0 B:0", rows());
            Assert.True(tree.GetTreeViewItem(c).CanExpand);
            Assert.False(tree.GetTreeViewItem(b).CanExpand);
        }

        [Fact]
        public void PopupTextsFollowTheLanguage()
        {
            var go = new GameObject("Popup", typeof(RectTransform));
            var popup = go.AddComponent<DesktopPopup>();
            popup.Title = Rect("Title", go.transform, new Vector2(300f, 40f), typeof(TextMeshProUGUI), typeof(LocalizedTextMeshPro)).GetComponent<TMP_Text>();
            popup.Description = Rect("Description", go.transform, new Vector2(300f, 80f), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            popup.OkButton = Rect("Ok", go.transform, new Vector2(100f, 40f), typeof(Image), typeof(Button)).GetComponent<Button>();
            popup.OkButtonText = Rect("Text", popup.OkButton.transform, new Vector2(100f, 40f), typeof(TextMeshProUGUI), typeof(LocalizedTextMeshPro)).GetComponent<TMP_Text>();

            popup.ShowPopup(new DesktopPopupModel(null, "CLIENT_TERMINATE", null, "CLOSE_BUTTON"));
            Player.Frame();
            Assert.Equal("There are unsaved changes. Save them before quitting?", popup.Title.text);

            LanguageManager.Instance.ChangeLanguage("ru");
            Assert.Equal("Закрыть", popup.OkButtonText.text);
        }
    }
}
