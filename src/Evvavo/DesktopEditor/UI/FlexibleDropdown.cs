/*
 * A TMP_Dropdown whose opened list is widened to fit its widest visible item text.
 * CreateDropdownList records the created list and the container holding its items; each click
 * first lets the base class open the list, then Resize measures the active items' text and sets
 * the list width.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evvavo.DesktopEditor.UI
{
    public class FlexibleDropdown : TMP_Dropdown
    {
        [SerializeField]
        private float _dropdownBlockPadding = 18;

        private RectTransform _content;
        private RectTransform _dropdownList;

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            Resize();
        }

        private void Resize()
        {
            // Nothing to size before a list has been created.
            if (!_dropdownList)
            {
                return;
            }

            float maxTextWidth = 0;

            for (int i = 0; i < _content.childCount; i++)
            {
                if (_content.GetChild(i).gameObject.activeInHierarchy)
                {
                    TMP_Text textComponent = _content.GetChild(i).GetComponentInChildren<TMP_Text>();
                    if (textComponent)
                    {
                        float textWidth = textComponent.preferredWidth;
                        maxTextWidth = Mathf.Max(textWidth, maxTextWidth);
                    }
                }
            }

            // Padding is added on both sides: the default 18 adds 36.
            maxTextWidth += _dropdownBlockPadding * 2;

            float maxAllowedWidth = ((RectTransform) _dropdownList.parent).rect.xMax;

            // The width is the larger of the parent rect's xMax and the padded text width: text
            // 120 with padding 18 gives 156, so a parent xMax of 200 gives 200.
            _dropdownList.sizeDelta =
                new Vector2(Mathf.Max(maxAllowedWidth, maxTextWidth), _dropdownList.sizeDelta.y);
        }

        protected override GameObject CreateDropdownList(GameObject template)
        {
            GameObject dropdownList = base.CreateDropdownList(template);
            _dropdownList = (RectTransform) dropdownList.transform;
            // The item's parent is the content object whose children are the option rows measured
            // in Resize.
            _content = (RectTransform) _dropdownList.GetComponentInChildren<TMP_Dropdown.DropdownItem>().transform.parent;

            return dropdownList;
        }
    }
}
