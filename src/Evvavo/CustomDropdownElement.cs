/*
 * Recolours a dropdown list entry's icon and label between normal and highlighted colours as UI
 * selection moves onto or off it. Start picks the first look by comparing the dropdown's current
 * value with the entry's position.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo
{
    public class CustomDropdownElement : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public Image Icon;
        public TMP_Text Name;
        
        public Color NormalTextColor;
        public Color HighlightedTextColor;
        
        public Color NormalImageColor;
        public Color HighlightedImageColor;

        public Sprite[] IgnoredImages;

        public TMP_Dropdown Dropdown; 

        private void Start() {
            // The entry's sibling index minus one is taken as its option index, so the second
            // sibling matches option 0.
            if (Dropdown.value == transform.GetSiblingIndex() - 1) {
                ChangeToSelected();
            } else {
                ChangeToDeselected();
            }
        }

        public void OnSelect(BaseEventData eventData) 
        {
            ChangeToSelected();
        }
        
        public void OnDeselect(BaseEventData eventData) 
        {
            ChangeToDeselected();
        }

        private void ChangeToSelected()
        {
            if (Icon)
            {
                // Icons showing a sprite listed in IgnoredImages keep their own colour; with no
                // list set, every icon is tinted.
                if (IgnoredImages == null || !IgnoredImages.Contains(Icon.sprite))
                {
                    Icon.color = HighlightedImageColor;
                }
            }

            if(Name)
            {
                Name.color = HighlightedTextColor;
            }
        }
        
        private void ChangeToDeselected()
        {
            if (Icon)
            {
                if (IgnoredImages == null || !IgnoredImages.Contains(Icon.sprite))
                {
                    Icon.color = NormalImageColor;
                }
            }
            
            if(Name)
            {
                Name.color = NormalTextColor;
            }
        }
    }
}
