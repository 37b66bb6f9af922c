/*
 * Turns a text field holding an IPv4 address with an optional port into a client connection to a
 * host. The button is interactable only while the field text matches the address pattern, and this
 * is re-checked on every edit. A click or the Enter key saves the text to PlayerPrefs, shows the
 * connecting screen and connects through the project's network manager. Presses are ignored while
 * that screen reports a connection in progress.
 */
using System;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo.Multiplayer;

namespace Evvavo
{
    [RequireComponent(typeof(Button))]
    public class ConnectionButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TMP_InputField _ipInputField = null;
        [SerializeField] private GameObject _connectionScreen = null;
        
        private ConnectingToServerScreen _connectingToServerScreen = null;
        private Button _button = null;
        
        private void Awake()
        {
            _button = GetComponent<Button>();
            _connectingToServerScreen = _connectionScreen.GetComponent<ConnectingToServerScreen>();
            
            // Sets the starting interactable state from whatever text the field already holds,
            // since the change listener only fires on later edits.
            OnValueChanged(_ipInputField.text);
        }

        private void OnEnable()
        {
            _ipInputField.onValueChanged.AddListener(OnValueChanged);
        }
        
        private void OnDisable()
        {
            _ipInputField.onValueChanged.RemoveListener(OnValueChanged);
        }

        private void Update()
        {
            if (_connectingToServerScreen.IsConnectingToHost)
            {
                return;
            }
            
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                if (IsValidIp(_ipInputField.text))
                {
                    // Enter goes through the same path as a click, and passes null because the
                    // handler never reads the event data.
                    OnPointerClick(null);
                }
            }
        }

        private void OnValueChanged(string ip)
        {
            _button.interactable = IsValidIp(ip);
        }

        private bool IsValidIp(string ip)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(ip, @"^(?:[0-9]{1,3}\.){3}[0-9]{1,3}(:\d{1,6})?$");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The pointer click reaches this handler even while the button is not interactable.
            if (!_button.interactable || _connectingToServerScreen.IsConnectingToHost)
            {
                return;
            }

            PlayerPrefs.SetString(InputFieldIpValidation.IpKey, _ipInputField.text);

            _connectionScreen.SetActive(true);
            Connect(_ipInputField.text);
        }
        
        private void Connect(string enteredAddress) 
        {
            var ipAddress = string.Empty;

            if (enteredAddress.Contains(":"))
            {
                var parsedAddress = enteredAddress.Split(':');
                ipAddress = parsedAddress[0];

                if (ushort.TryParse(parsedAddress[1], out var port))
                {
                    ((UnityTransport) NetworkManager.Singleton.NetworkConfig.NetworkTransport).ConnectionData.Port = port;
                }
            }
            else
            {
                ipAddress = enteredAddress;
            }

            ((EvvavoNetworkManager) NetworkManager.Singleton).ConnectToHost(ipAddress);
        }
    }
}
