/*
 * Fills the address field with the address last saved under IpKey, which the connection button
 * writes before connecting, and hooks OnValidateInput into the field's per-character validation
 * only while the component is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo
{
    [RequireComponent(typeof(TMP_InputField))]
    public partial class InputFieldIpValidation : MonoBehaviour
    {
        public const string IpKey = "MULTIPLAYER_HOST_IP";
        private TMP_InputField _inputField;

        private void Awake()
        {
            _inputField = GetComponent<TMP_InputField>();
            if (PlayerPrefs.HasKey(IpKey))
            {
                _inputField.text = PlayerPrefs.GetString(IpKey);
            }
        }

        private void OnEnable()
        {
            _inputField.onValidateInput += OnValidateInput;
        }
        
        private void OnDisable() 
        {
            _inputField.onValidateInput -= OnValidateInput;
        }
    }
}
