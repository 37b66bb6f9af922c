// Stand-in for TextMeshPro: TMP_Dropdown (options, value, the list of items it builds from its template on a click).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public class DropdownItem : MonoBehaviour, IPointerEnterHandler
        {
            public TMP_Text text;
            public RectTransform rectTransform;
            public Toggle toggle;
            public void OnPointerEnter(PointerEventData eventData) { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        }

        [SerializeField] private int m_Value;
        public RectTransform template;
        public TMP_Text captionText, itemText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [NonSerialized] private GameObject _list;

        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        public bool IsExpanded => _list != null && _list.activeSelf;
        internal GameObject List => _list;

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
            // Only the caption text is set here; TextMeshPro's dropdown also shows the option's
            // image in its caption image.
            if (captionText != null) captionText.text = data.text ?? "";
        }

        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        protected override void Awake()
        {
            base.Awake();
            if (template != null) template.gameObject.SetActive(false);
        }

        protected override void OnDisable()
        {
            if (_list != null) DestroyImmediate(_list);
            _list = null;
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        /// <summary>Builds the list: a copy of the (briefly active) template beside it, with one item (a copy of the template's toggle) per option.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || _list != null || template == null) return;
            Toggle itemToggle = template.GetComponentInChildren<Toggle>(true);
            if (itemToggle == null) return;
            DropdownItem probe = itemToggle.GetComponent<DropdownItem>() ?? itemToggle.gameObject.AddComponent<DropdownItem>();
            probe.rectTransform = (RectTransform)itemToggle.transform;
            probe.toggle = itemToggle;
            probe.text = itemText;
            template.gameObject.SetActive(true);
            // No blocker is built behind the list, so a click elsewhere leaves it open, unlike
            // TextMeshPro, whose blocker hides the list on such a click.
            _list = CreateDropdownList(template.gameObject);
            _list.name = "Dropdown List";
            _list.transform.SetParent(template.parent, false);
            _list.SetActive(true);
            DropdownItem itemTemplate = _list.GetComponentInChildren<DropdownItem>();
            for (int i = 0; i < options.Count; i++)
            {
                DropdownItem item = CreateItem(itemTemplate);
                item.transform.SetParent(itemTemplate.transform.parent, false);
                item.gameObject.SetActive(true);
                item.name = "Item " + i + (options[i].text != null ? ": " + options[i].text : "");
                // Item images stay unset, unlike TextMeshPro, which gives each item its option's
                // image.
                if (item.text != null) item.text.text = options[i].text ?? "";
                item.toggle.SetIsOnWithoutNotify(i == m_Value);
                Toggle toggle = item.toggle;
                toggle.onValueChanged.AddListener(x => OnSelectItem(toggle));
                if (toggle.isOn) toggle.Select();
            }
            itemTemplate.gameObject.SetActive(false);
            template.gameObject.SetActive(false);
        }

        protected virtual GameObject CreateDropdownList(GameObject template) => Instantiate(template);
        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) => Instantiate(itemTemplate);

        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn) toggle.isOn = true;
            value = toggle.transform.GetSiblingIndex() - 1;
            Hide();
        }

        public void Hide()
        {
            // The list goes at once, unlike TextMeshPro, which fades it out and destroys it a
            // moment later.
            if (_list != null) Destroy(_list);
            _list = null;
            Select();
        }

        internal override string Describe()
            => "[dropdown \"" + (options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text : "") + "\"" + Disabled + "]";
    }
}
