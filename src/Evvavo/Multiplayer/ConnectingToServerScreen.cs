/*
 * Each time the screen is enabled, it waits up to five seconds for the NetworkManager to report a
 * connected client, showing connecting text and a cancel button. If the connection arrives, it
 * switches to project-loading text and stops. On timeout it shows the error text and back button
 * and raises OnConnectionError. After Cancel it raises OnConnectionCanceled. Both of those
 * outcomes then shut the NetworkManager down. Cancel only sets a flag that the coroutine polls.
 */
using System.Collections;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace Evvavo.Multiplayer
{
    public class ConnectingToServerScreen : MonoBehaviour
    {
        private const float WaitForConnectionTime = 5f;
        
        [SerializeField] private GameObject _connectionText;
        [SerializeField] private GameObject _errorText;
        [SerializeField] private GameObject _backButton;
        [SerializeField] private GameObject _cancelButton;

        public bool IsConnectingToHost { get; private set; }

        public UnityEvent OnConnectionError;
        public UnityEvent OnConnectionCanceled;

        /// <summary>
        /// This is cleared at the start of every run, so a Cancel from an earlier run does not
        /// carry over.
        /// </summary>
        private bool _isCanceled;
        
        private void OnEnable()
        {
            StartCoroutine(WaitForConnection());
        }

        private IEnumerator WaitForConnection()
        {
            _isCanceled = false;
            // This stays true only while the wait loop runs and becomes false once the outcome is
            // known.
            IsConnectingToHost = true;
            _cancelButton.SetActive(true);
            _connectionText.SetActive(true);
            _errorText.SetActive(false);
            _backButton.SetActive(false);
            _connectionText.GetComponent<TMP_Text>().text = StringExtensions.Localize("MULTIPLAYER_CONNECTINGTOHOST");
            var currentTime = 0f;

            // Time adds up from deltaTime, one step per frame, so 5 seconds is about 300 frames at
            // 60 fps. The loop exits on timeout, connection or cancel, whichever comes first.
            while (currentTime < WaitForConnectionTime && !NetworkManager.Singleton.IsConnectedClient && !_isCanceled)
            {
                currentTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            IsConnectingToHost = false;
            
            // Cancel is checked again here, so a cancel in the same frame as the connection takes
            // the cancel branch.
            if (NetworkManager.Singleton.IsConnectedClient && !_isCanceled)
            {
                _cancelButton.SetActive(false);
                _connectionText.GetComponent<TMP_Text>().text = StringExtensions.Localize("MULTIPLAYER_PROJECTLOADING");
                yield break;
            }
            else if (!_isCanceled)
            {
                _connectionText.SetActive(false);
                _errorText.SetActive(true);
                _backButton.SetActive(true);
                OnConnectionError?.Invoke();
            }
            else
            {
                OnConnectionCanceled?.Invoke();
            }
            
            // Only the timeout and cancel branches get here, because the connected branch ends
            // with yield break.
            NetworkManager.Singleton.Shutdown();
        }

        public void Cancel()
        {
            _isCanceled = true;
        }
        
        private void OnDisable()
        {
            // Disabling mid-wait ends the coroutine early, so no event fires, no shutdown happens
            // and IsConnectingToHost keeps its current value.
            StopAllCoroutines();
        }
    }
}
