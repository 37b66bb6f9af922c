/*
 * One row in the missing-resources list, showing an icon, the resource name and the property that
 * used it on a striped background. Its button runs the callback given to SetItem, and OnDestroy
 * releases both the listener and the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class DeletedResourceListItem : MonoBehaviour
    {
        [SerializeField]
        private Image _background;

        [SerializeField]
        private RawImage _icon;

        [SerializeField]
        private TextMeshProUGUI _objectName;

        [SerializeField]
        private TextMeshProUGUI _propertyName;

        [SerializeField]
        private Button _moveToObjectButton;

        private Action _focusButtonPressed;

        public void SetItem(Texture2D icon, in string resourceName, in string propertyName, Color backgroundColor, Action onFocusButtonPressed)
        {
            _background.color = backgroundColor;
            _icon.texture = icon;
            _objectName.text = resourceName;
            _propertyName.text = propertyName;
            _focusButtonPressed = onFocusButtonPressed;

            _moveToObjectButton.onClick.AddListener(OnFocusButtonPressed);
        }

        private void OnFocusButtonPressed()
        {
            _focusButtonPressed?.Invoke();
        }

        /// <summary>
        /// Unhooking the listener and nulling the callback drops the references to whatever the
        /// callback captured once the row is gone.
        /// </summary>
        private void OnDestroy()
        {
            _moveToObjectButton.onClick.RemoveListener(OnFocusButtonPressed);
            _focusButtonPressed = null;
        }
    }
}
