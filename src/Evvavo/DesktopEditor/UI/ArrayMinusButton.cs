/*
 * Forwards a click to the array field, passing the index of this button's parent among its
 * siblings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class ArrayMinusButton : MonoBehaviour
    {
        [SerializeField] private ArrayPropertyField _field;

        public void OnClick()
        {
            _field.MinusButtonClick(transform.parent.GetSiblingIndex());
        }
    }
}
