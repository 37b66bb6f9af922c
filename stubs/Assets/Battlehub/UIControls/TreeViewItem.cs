// Stand-in for Battlehub UIControls: ItemContainer and TreeViewItem, a row of the tree view (its item, flags, level, expander and pointer handling).
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Battlehub.UIControls
{
    /// <summary>One shown item of an items control: the item and what may be done with it.</summary>
    public class ItemContainer : MonoBehaviour
    {
        public object Item { get; internal set; }
        public bool CanDrag { get; set; } = true;
        public bool CanEdit { get; set; } = true;
        public bool CanDrop { get; set; } = true;
        public bool IsSelected { get; internal set; }
    }

    /// <summary>
    /// A row of the tree: a flat child of the tree's content, placed by its index and indented by its level. The
    /// prefab's parts are filled by the host (Name, Type, Icon, IconLayoutElement, Expander).
    /// </summary>
    public class TreeViewItem : ItemContainer, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public HierarchyInputField Name;
        public TMP_Text Type;
        public Image Icon;
        public LayoutElement IconLayoutElement;
        public Toggle Expander;

        private bool _canExpand = true;
        private bool _isExpanded;
        private float _lastPressTime = float.NegativeInfinity;

        public TreeView TreeView { get; internal set; }
        public TreeViewItem Parent { get; internal set; }
        public int Level { get; internal set; }
        public Evvavo.ObjectController ObjectController { get; internal set; }
        public RectTransform RectTransform => (RectTransform)transform;
        /// <summary>The time of the press before the latest one on this row.</summary>
        public float PreviousClickTime { get; private set; } = float.NegativeInfinity;

        /// <summary>A row that cannot expand shows no expander and no children.</summary>
        public bool CanExpand
        {
            get => _canExpand;
            set
            {
                _canExpand = value;
                if (!value && _isExpanded) TreeView.Collapse(this, false);
                ShowExpander();
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value == _isExpanded || value && !_canExpand) return;
                if (value) TreeView.Expand(this);
                else TreeView.Collapse(this, true);
            }
        }

        internal void SetExpanded(bool value)
        {
            _isExpanded = value;
            ShowExpander();
        }

        private void ShowExpander()
        {
            if (!Expander) return;
            Expander.gameObject.SetActive(_canExpand);
            Expander.SetIsOnWithoutNotify(_isExpanded);
        }

        private void Awake()
        {
            if (Expander) Expander.onValueChanged.AddListener(on => IsExpanded = on);
        }

        /// <summary>The row's name follows its shown name, so the host finds it by that (non-breaking spaces as spaces).</summary>
        internal void LateUpdate()
        {
            if (Name && Name.text.Length > 0) name = Name.text.Replace('\u00A0', ' ');
        }

        /// <summary>Expander, icon, name and type from the left, indented by the level.</summary>
        internal void UpdateTextPadding()
        {
            float x = Level * TreeView.Indent;
            foreach (RectTransform part in new Component[] { Expander, Icon, Name, Type }.Where(c => c).Select(c => (RectTransform)c.transform))
            {
                part.anchorMin = part.anchorMax = new Vector2(0f, 0.5f);
                part.pivot = new Vector2(0f, 0.5f);
                part.anchoredPosition = new Vector2(x, 0f);
                float width = LayoutUtility.GetPreferredSize(part, 0);
                part.sizeDelta = new Vector2(width > 0f ? width : part.sizeDelta.x, part.sizeDelta.y);
                x += width;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            PreviousClickTime = _lastPressTime;
            _lastPressTime = Time.time;
            TreeView.OnItemPointerDown(this, eventData);
        }

        public void OnPointerUp(PointerEventData eventData) => TreeView.OnItemPointerUp(this, eventData);
        public void OnBeginDrag(PointerEventData eventData) => TreeView.OnItemBeginDrag(this);
        public void OnDrag(PointerEventData eventData) => TreeView.OnItemDrag(eventData);
        public void OnEndDrag(PointerEventData eventData) => TreeView.OnItemEndDrag();

        public void CallOnPointerDown(PointerEventData eventData) => OnPointerDown(eventData);
        public void CallOnPointerUp(PointerEventData eventData) => OnPointerUp(eventData);
        public void CallOnBeginDrag(PointerEventData eventData) => OnBeginDrag(eventData);
        public void CallOnDrag(PointerEventData eventData) => OnDrag(eventData);
        public void CallOnEndDrag(PointerEventData eventData) => OnEndDrag(eventData);
        /// <summary>Hovering a row changes nothing the editor reads.</summary>
        public void CallOnPointerEnter(PointerEventData eventData) { }
        public void CallOnPointerExit(PointerEventData eventData) { }

        protected override string DumpText => "[item level " + Level + (IsSelected ? ", selected" : "") + "]";
    }
}
