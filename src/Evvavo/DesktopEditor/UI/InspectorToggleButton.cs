/*
 * Drives a tri-state inspector checkbox. A value set from outside maps to On, Off or Undefined,
 * and the state setter shows the checkmark object, the undefined object, or neither. Awake caches
 * both indicator images and hooks the button click to Toggle, which flips the state and raises
 * StateChanged with a bool. Interactable dims or restores both images together with the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Evvavo.DesktopEditor.UI
{
    public class InspectorToggleButton : MonoBehaviour
    {
        [SerializeField] private GameObject _checkmark;
        [SerializeField] private GameObject _undefined;
        private Button _button;
        private Image _checkmarkImage;
        private Image _undefinedImage;

        private readonly Color _interactableColor = Color.white;
        /// <summary>
        /// This is white at 20% alpha, used to dim both indicator images while the button is not
        /// interactable.
        /// </summary>
        private readonly Color _nonInteractableColor = new Color(1, 1, 1, 0.2f);

        public event Action<object> StateChanged;

        /// <summary>
        /// Fetches the Button on this GameObject on first use and caches it, so Awake and
        /// Interactable both get it without needing a separate setup step.
        /// </summary>
        public Button Button
        {
            get
            {
                if (!_button)
                {
                    _button = GetComponent<Button>();
                }

                return _button;
            }
        }

        public bool Interactable
        {
            set
            {
                Button.interactable = value;

                // The images are cached in Awake only when their objects are assigned, so each one
                // is tinted only if it exists.
                if (_checkmarkImage)
                {
                    _checkmarkImage.color = value ? _interactableColor : _nonInteractableColor;
                }

                if (_undefinedImage)
                {
                    _undefinedImage.color = value ? _interactableColor : _nonInteractableColor;
                }
            }
        }

        private InspectorToggleState State
        {
            get => _state;
            set
            {
                _state = value;
                
                // Each state shows at most one indicator; Off hides both.
                switch (_state)
                {
                    case InspectorToggleState.On:
                        _checkmark.SetActive(true);
                        _undefined.SetActive(false);
                        break;
                    
                    case InspectorToggleState.Off:
                        _checkmark.SetActive(false);
                        _undefined.SetActive(false);
                        break;
                    
                    case InspectorToggleState.Undefined:
                        _checkmark.SetActive(false);
                        _undefined.SetActive(true);
                        break;
                }
            }
        }

        private InspectorToggleState _state;

        private void Awake()
        {
            if (_checkmark)
            {
                _checkmarkImage = _checkmark.GetComponent<Image>();
            }

            if (_undefined)
            {
                _undefinedImage = _undefined.GetComponent<Image>();
            }
            
            Button.onClick.AddListener(Toggle);
        }

        public void SetState(object state)
        {
            State = ObjectToEnumState(state);
        }
        
        private void Toggle()
        {
            // Anything other than On becomes On, so clicking an Undefined toggle turns it On. As a
            // result, StateChanged only ever receives true or false from here.
            State = State == InspectorToggleState.On ? InspectorToggleState.Off : InspectorToggleState.On;
            StateChanged?.Invoke(EnumStateToObject(State));
        }

        private static object EnumStateToObject(InspectorToggleState state)
        {
            switch (state)
            {
                case InspectorToggleState.On:
                    return true;
                    
                case InspectorToggleState.Off:
                    return false;
            }

            // Undefined maps back to null, the reverse of ObjectToEnumState.
            return null;
        }
        
        private static InspectorToggleState ObjectToEnumState(object state)
        {
            // Only a bool gives a defined state. Null, or a value of any other type such as an
            // int, yields Undefined.
            switch (state)
            {
                case bool boolState:
                    return boolState ? InspectorToggleState.On : InspectorToggleState.Off;
            }

            return InspectorToggleState.Undefined;
        }
    }
}
