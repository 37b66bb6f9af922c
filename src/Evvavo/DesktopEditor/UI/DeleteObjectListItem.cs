/*
 * One row in the missing-objects list. SetItem sets the background colour, icon and name and hooks
 * the row's button to the given callback, and OnDestroy unhooks it and drops the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class DeleteObjectListItem : MonoBehaviour
    {
        [SerializeField]
        private Image _background;

        [SerializeField]
        private RawImage _icon;

        [SerializeField]
        private TextMeshProUGUI _objectName;

        [SerializeField]
        private Button _moveToObjectButton;

        private Action _focusButtonPressed;

        /// <summary>
        /// The button reaches the callback through OnFocusButtonPressed, so replacing
        /// _focusButtonPressed changes what a click does without touching the listener.
        /// </summary>
        public void SetItem(Texture2D icon, in string text, Color backgroundColor, Action onFocusButtonPressed)
        {
            _background.color = backgroundColor;
            _icon.texture = icon;
            _objectName.text = text;
            _focusButtonPressed = onFocusButtonPressed;

            _moveToObjectButton.onClick.AddListener(OnFocusButtonPressed);
        }

        private void OnFocusButtonPressed()
        {
            _focusButtonPressed?.Invoke();
        }

        private void OnDestroy()
        {
            _moveToObjectButton.onClick.RemoveListener(OnFocusButtonPressed);
            _focusButtonPressed = null;
        }
    }
}
