/*
 * Swaps a dropdown's title colour and its header icon between a closed style and an opened style.
 * Update watches IsExpanded and runs OnExpanded or OnClosed only when the value differs from the
 * last one seen, and Start applies the closed style first. The header icon style is looked up in
 * InfoContainers by matching the selected option's image against each container's NormalIcon.
 */
using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Multiplayer;
using Evvavo.UI;

namespace Evvavo
{
    public class DropdownInfoSwitcher : MonoBehaviour
    {
        [SerializeField] 
        public List<IconInfoContainer> InfoContainers;
        
        public Color NormalTextColor;
        public Color OpenedDropdownTextColor;
         
        public TMP_Dropdown Dropdown;

        /// <summary>
        /// Starts false, which matches the closed style applied in Start.
        /// </summary>
        private bool _oldExpandedState;
        public TMP_Text TitleField;
        public Image IconField;

        private void Start() 
        {
            OnClosed();
        }

        private void Update() {
            if (Dropdown.IsExpanded != _oldExpandedState) {
                if (Dropdown.IsExpanded) {
                    OnExpanded();
                } else {
                    OnClosed();
                }

                _oldExpandedState = Dropdown.IsExpanded;
            }
        }

    private void OnExpanded()
    {
        TitleField.color = OpenedDropdownTextColor;

        var selectedItem = Dropdown.options[Dropdown.value];
        var container = InfoContainers.Find(a => a.NormalIcon == selectedItem.image);
            
        // List.Find on a list of structs returns a default container when nothing matches, and its
        // NormalIcon is null, so the icon is left as it is while the title colour has already
        // changed.
        if (!container.NormalIcon) return;
            
        IconField.sprite = container.OpenedDropdownIcon;
        IconField.color = container.OpenedDropdownIconColor;
    }
        
    private void OnClosed()
    {
        TitleField.color = NormalTextColor;
            
        var selectedItem = Dropdown.options[Dropdown.value];
        var container = InfoContainers.Find(a => a.NormalIcon == selectedItem.image);
            
        if (!container.NormalIcon) return;

        IconField.sprite = container.NormalIcon;
        IconField.color = container.NormalIconColor;
    }

    [System.Serializable]
    public struct IconInfoContainer
    {
        public Sprite NormalIcon;
        public Sprite OpenedDropdownIcon;

        public Color NormalIconColor;
        public Color OpenedDropdownIconColor;
    }
}
}
