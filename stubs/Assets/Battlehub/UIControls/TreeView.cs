// Stand-in for Battlehub UIControls: TreeView (rows bound through its events, selection, expand and collapse, drag and drop of rows) and its event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Battlehub.UIControls
{
    public class ItemDataBindingArgs : EventArgs
    {
        public object Item { get; set; }
        public TreeViewItem TreeViewItem { get; set; }
        public bool CanDrag { get; set; } = true;
        public bool CanEdit { get; set; } = true;
        public bool CanDrop { get; set; } = true;
    }

    public class SelectionChangedArgs : EventArgs { }

    public class PopupWindowArgs : EventArgs { }

    public class ItemDropArgs : EventArgs
    {
        public object[] DragItems { get; }
        public object DropTarget { get; }
        public ItemDropAction Action { get; }

        public ItemDropArgs(object[] dragItems, object dropTarget, ItemDropAction action)
        {
            DragItems = dragItems;
            DropTarget = dropTarget;
            Action = action;
        }
    }

    /// <summary>
    /// The rows are clones of ItemContainerPrefab (a TreeViewItem), flat children of the ScrollRect's content in the
    /// order shown, each the prefab's height. Items are what the rows show, in that order; children come from
    /// ItemExpanding and every row is filled by ItemDataBinding.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class TreeView : MonoBehaviour
    {
        public GameObject ItemContainerPrefab;
        public float Indent = 20f;

        private readonly List<TreeViewItem> _rows = new List<TreeViewItem>();
        private readonly List<object> _selected = new List<object>();
        private TreeViewItem _pressedSelected;
        private object[] _dragItems;
        private TreeViewItem _dropTarget;
        private ItemDropAction _dropAction;

        public event EventHandler<TreeViewItemDataBindingArgs> ItemDataBinding;
        public event EventHandler<ItemExpandingArgs> ItemExpanding;
        public event EventHandler<ItemExpandingArgs> ItemCollapsing;
        public event EventHandler<SelectionChangedArgs> SelectionChanged;
        public event EventHandler<ItemDropArgs> ItemDrop;
        public event EventHandler<ItemArgs> ItemDoubleClick;

        public bool InitializationState { get; set; }
        public bool AutoExpand { get; set; }
        public Dictionary<object, bool> ExpandStates { get; } = new Dictionary<object, bool>();

        public ScrollRect ScrollRect => GetComponent<ScrollRect>();
        public RectTransform Content => ScrollRect.content;
        public RectTransform RectTransform => (RectTransform)transform;
        private float ItemHeight => ((RectTransform)ItemContainerPrefab.transform).sizeDelta.y;

        /// <summary>The shown items in order; setting them shows these as the top rows and selects nothing, without an event.</summary>
        public IEnumerable Items
        {
            get => _rows.Select(r => r.Item).ToList();
            set
            {
                foreach (TreeViewItem row in _rows) DestroyImmediate(row.gameObject);
                _rows.Clear();
                SetSelection(Enumerable.Empty<object>(), false);
                if (value != null)
                {
                    foreach (object item in value) AddRow(item, null, _rows.Count);
                }

                Layout();
            }
        }

        public int ItemsCount => _rows.Count;

        /// <summary>The selected items in the order selected, or null for none; setting raises SelectionChanged.</summary>
        public IEnumerable SelectedItems
        {
            get => _selected.Count > 0 ? _selected.ToArray() : null;
            set => SetSelection(value?.Cast<object>() ?? Enumerable.Empty<object>(), true);
        }

        public object SelectedItem
        {
            get => _selected.FirstOrDefault();
            set => SetSelection(value == null ? new object[0] : new[] { value }, true);
        }

        public bool MoreThanOneItemsSelected => _selected.Count > 1;

        public TreeViewItem GetTreeViewItem(int index) => index >= 0 && index < _rows.Count ? _rows[index] : null;

        public TreeViewItem GetTreeViewItem(object item) => _rows.FirstOrDefault(r => Equals(r.Item, item));

        /// <summary>Selects the shown items from the first selected one to this one.</summary>
        public void SelectRange(object item)
        {
            int from = _rows.IndexOf(GetTreeViewItem(SelectedItem)), to = _rows.IndexOf(GetTreeViewItem(item));
            if (from < 0 || to < 0)
            {
                SelectedItem = item;
                return;
            }

            IEnumerable<int> range = Enumerable.Range(Math.Min(from, to), Math.Abs(to - from) + 1);
            SetSelection(new[] { SelectedItem }.Concat((from <= to ? range : range.Reverse()).Skip(1).Select(i => _rows[i].Item)), true);
        }

        /// <summary>Takes the item's row and those under it away; a parent left without children cannot expand.</summary>
        public void RemoveChild(object parent, object item)
        {
            TreeViewItem row = GetTreeViewItem(item);
            if (!row) return;
            RemoveRows(row, true);
            _selected.Remove(item);
            TreeViewItem parentRow = GetTreeViewItem(parent);
            if (parentRow && !_rows.Any(r => r.Parent == parentRow)) parentRow.CanExpand = false;
            Layout();
        }

        public void UpdateAllItemsTextPadding()
        {
            foreach (TreeViewItem row in _rows) row.UpdateTextPadding();
        }

        private TreeViewItem AddRow(object item, TreeViewItem parent, int index)
        {
            GameObject go = Instantiate(ItemContainerPrefab, Content, false);
            go.SetActive(true);
            var row = go.GetComponent<TreeViewItem>();
            row.TreeView = this;
            row.Item = item;
            row.Parent = parent;
            row.Level = parent ? parent.Level + 1 : 0;
            row.IsSelected = _selected.Contains(item);
            _rows.Insert(index, row);

            var args = new TreeViewItemDataBindingArgs { Item = item, TreeViewItem = row };
            ItemDataBinding?.Invoke(this, args);
            row.CanDrag = args.CanDrag;
            row.CanEdit = args.CanEdit;
            row.CanDrop = args.CanDrop;
            row.ObjectController = args.ObjectController;
            row.CanExpand = args.HasChildren || _rows.Any(r => r.Parent == row);
            row.LateUpdate();
            return row;
        }

        /// <summary>The index after the row and the rows under it.</summary>
        private int SubtreeEnd(TreeViewItem row)
        {
            int i = _rows.IndexOf(row) + 1;
            while (i < _rows.Count && _rows[i].Level > row.Level) i++;
            return i;
        }

        private List<TreeViewItem> TakeRows(TreeViewItem row, bool withRow)
        {
            int start = _rows.IndexOf(row), end = SubtreeEnd(row);
            if (!withRow) start++;
            List<TreeViewItem> taken = _rows.GetRange(start, end - start);
            _rows.RemoveRange(start, end - start);
            return taken;
        }

        private void RemoveRows(TreeViewItem row, bool withRow)
        {
            foreach (TreeViewItem r in TakeRows(row, withRow)) DestroyImmediate(r.gameObject);
        }

        internal void Expand(TreeViewItem row)
        {
            row.SetExpanded(true);
            var args = new ItemExpandingArgs(row.Item);
            ItemExpanding?.Invoke(this, args);
            foreach (object child in args.Children ?? new object[0])
            {
                AddRow(child, row, SubtreeEnd(row));
            }

            Layout();
        }

        internal void Collapse(TreeViewItem row, bool raise)
        {
            if (raise) ItemCollapsing?.Invoke(this, new ItemExpandingArgs(row.Item));
            RemoveRows(row, false);
            row.SetExpanded(false);
            Layout();
        }

        /// <summary>Places the rows one under another from the top of the content, which is as tall as they are.</summary>
        private void Layout()
        {
            float height = ItemHeight;
            for (int i = 0; i < _rows.Count; i++)
            {
                RectTransform rt = _rows[i].RectTransform;
                rt.anchorMin = new Vector2(0f, 1f);
                rt.anchorMax = Vector2.one;
                rt.pivot = new Vector2(0.5f, 1f);
                rt.sizeDelta = new Vector2(0f, height);
                rt.anchoredPosition = new Vector2(0f, -i * height);
                rt.SetSiblingIndex(i);
                _rows[i].UpdateTextPadding();
            }

            Content.sizeDelta = new Vector2(Content.sizeDelta.x, _rows.Count * height);
        }

        private void SetSelection(IEnumerable<object> items, bool raise)
        {
            List<object> next = items.Distinct().ToList();
            if (next.SequenceEqual(_selected)) return;
            _selected.Clear();
            _selected.AddRange(next);
            foreach (TreeViewItem row in _rows) row.IsSelected = _selected.Contains(row.Item);
            if (raise) SelectionChanged?.Invoke(this, new SelectionChangedArgs());
        }

        private static bool Held(KeyCode left, KeyCode right) => Input.GetKey(left) || Input.GetKey(right);

        /// <summary>
        /// Ctrl adds or takes away the row, Shift selects the range to it, a plain press selects the row alone;
        /// a press on one of several selected rows waits for the release, so that they can be dragged together.
        /// The release of a second press in a row raises ItemDoubleClick.
        /// </summary>
        internal void OnItemPointerDown(TreeViewItem row, PointerEventData eventData)
        {
            _pressedSelected = null;
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (Held(KeyCode.LeftControl, KeyCode.RightControl))
            {
                SetSelection(row.IsSelected ? _selected.Where(i => !Equals(i, row.Item)) : _selected.Append(row.Item), true);
            }
            else if (Held(KeyCode.LeftShift, KeyCode.RightShift))
            {
                SelectRange(row.Item);
            }
            else if (row.IsSelected && _selected.Count > 1)
            {
                _pressedSelected = row;
            }
            else
            {
                SelectedItem = row.Item;
            }
        }

        internal void OnItemPointerUp(TreeViewItem row, PointerEventData eventData)
        {
            if (_pressedSelected == row && !eventData.dragging) SelectedItem = row.Item;
            _pressedSelected = null;
            if (eventData.clickCount == 2 && !eventData.dragging) ItemDoubleClick?.Invoke(this, new ItemArgs(new[] { row.Item }));
        }

        /// <summary>Drags the selected rows that may be dragged, the pressed one selected first if it was not.</summary>
        internal void OnItemBeginDrag(TreeViewItem row)
        {
            _dragItems = null;
            if (!row.CanDrag) return;
            if (!row.IsSelected) SelectedItem = row.Item;
            _dragItems = _rows.Where(r => r.IsSelected && r.CanDrag).Select(r => r.Item).ToArray();
        }

        /// <summary>
        /// The row under the pointer is the drop target: its top quarter puts the items before it, its bottom quarter
        /// after it, the rest into it. A dragged row, a row under one, or a row (or parent) that takes no drop is none.
        /// </summary>
        internal void OnItemDrag(PointerEventData eventData)
        {
            _dropTarget = null;
            if (_dragItems == null) return;
            var corners = new Vector3[4];
            foreach (TreeViewItem row in _rows)
            {
                row.RectTransform.GetWorldCorners(corners);
                Vector2 p = eventData.position;
                if (p.x < corners[0].x || p.x > corners[2].x || p.y < corners[0].y || p.y > corners[2].y) continue;
                float fromTop = (corners[2].y - p.y) / (corners[2].y - corners[0].y);
                _dropAction = fromTop < 0.25f ? ItemDropAction.SetPrevSibling : fromTop > 0.75f ? ItemDropAction.SetNextSibling : ItemDropAction.SetLastChild;
                bool dragged = false;
                for (TreeViewItem r = row; r; r = r.Parent) dragged |= _dragItems.Contains(r.Item);
                bool takes = _dropAction == ItemDropAction.SetLastChild ? row.CanDrop : !row.Parent || row.Parent.CanDrop;
                if (!dragged && takes) _dropTarget = row;
                return;
            }
        }

        /// <summary>Raises ItemDrop and moves the dragged rows (with the rows under them) to where they were dropped.</summary>
        internal void OnItemEndDrag()
        {
            TreeViewItem target = _dropTarget;
            _dropTarget = null;
            if (_dragItems == null || !target) return;
            ItemDrop?.Invoke(this, new ItemDropArgs(_dragItems, target.Item, _dropAction));

            List<TreeViewItem> moved = _rows.Where(r => _dragItems.Contains(r.Item) && !HasDraggedParent(r)).ToList();
            var oldParents = moved.Select(r => r.Parent).Where(p => p).Distinct().ToList();
            List<List<TreeViewItem>> subtrees = moved.Select(r => TakeRows(r, true)).ToList();
            TreeViewItem parent = _dropAction == ItemDropAction.SetLastChild ? target : target.Parent;
            int at = _dropAction == ItemDropAction.SetPrevSibling ? _rows.IndexOf(target) : SubtreeEnd(target);
            foreach (List<TreeViewItem> subtree in subtrees)
            {
                if (parent && !parent.IsExpanded)
                {
                    subtree.ForEach(r => DestroyImmediate(r.gameObject));
                    continue;
                }

                int shift = (parent ? parent.Level + 1 : 0) - subtree[0].Level;
                subtree[0].Parent = parent;
                subtree.ForEach(r => r.Level += shift);
                _rows.InsertRange(at, subtree);
                at += subtree.Count;
            }

            if (parent) parent.CanExpand = true;
            foreach (TreeViewItem p in oldParents)
            {
                if (p && !_rows.Any(r => r.Parent == p)) p.CanExpand = false;
            }

            Layout();
        }

        private bool HasDraggedParent(TreeViewItem row)
        {
            for (TreeViewItem p = row.Parent; p; p = p.Parent)
            {
                if (_dragItems.Contains(p.Item)) return true;
            }

            return false;
        }
    }
}
