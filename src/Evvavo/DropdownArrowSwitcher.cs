/*
 * Each frame, flips the arrow image upside down while the dropdown list is open and restores it
 * when closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo
{
    public class DropdownArrowSwitcher : MonoBehaviour
    {
        public Image Arrow;
        public TMPro.TMP_Dropdown Dropdown;

        private void Update() {
            Arrow.transform.localScale = Dropdown.IsExpanded ? new Vector3(1, -1, 1) : new Vector3(1, 1, 1);
        }
    }
}
