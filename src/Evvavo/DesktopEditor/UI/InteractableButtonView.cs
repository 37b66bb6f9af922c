/*
 * Pairs a UI button with an image and switches both together: the setter sets the button's
 * interactable flag and swaps the image between its starting colour and the configured disabled
 * colour. Awake records the starting colour first, then applies the button's current state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class InteractableButtonView : MonoBehaviour
    {
        [SerializeField] private Button _button = null;
        [SerializeField] private Image _image = null;
        [SerializeField] private Color _disableColor;

        public Button Button => _button;

        private Color _activeColor;

        public bool Interactable
        {
            set
            {
                _button.interactable = value;
                _image.color = value ? _activeColor : _disableColor;
            }
        }

        private void Awake()
        {
            _activeColor = _image.color;
            Interactable = _button.interactable;
        }
    }
}
