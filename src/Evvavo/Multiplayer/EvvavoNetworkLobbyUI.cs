/*
 * Drives the multiplayer lobby screen. Start waits until the NetworkManager runs as server or
 * client, shows the server block only on the server, fills in the transport address and draws the
 * player list. OnEnable hooks list changes to RedrawUI and disconnection to quitting the
 * application. It also wires the start button, forces VR platform and default game modes, and
 * starts a coroutine that creates an anchor manager once an input adapter exists. RedrawUI
 * rebuilds one row per connected player, and only the server gets working kick buttons.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.PlatformAdapter;

namespace Evvavo.Multiplayer
{
    /// <summary>
    /// Lobby list, rebuilt from ConnectedPlayers whenever it changes. NetworkManager.Singleton must
    /// be a EvvavoNetworkManager, or every cast here throws.
    /// </summary>
    public class EvvavoNetworkLobbyUI : MonoBehaviour
    {
        /// <summary>
        /// This is filled lazily by the SessionController property instead of being serialized.
        /// </summary>
        private SessionController _sessionController;
        [SerializeField] private GameObject _connectedHostPlayerUI;
        [SerializeField] private GameObject _connectedPlayerUi;
        [SerializeField] private GameObject _connectingPlayerUi;
        [SerializeField] private Transform _lobbyUiRoot;

        [SerializeField] private Button _startSessionButton;
        [SerializeField] private TextMeshProUGUI _ip;
        [SerializeField] private TextMeshProUGUI _playersCounter;
        /// <summary>
        /// These are the rows made by the last RedrawUI; the next redraw destroys and replaces
        /// them.
        /// </summary>
        private readonly List<GameObject> _playersUiObjects = new();

        private IDictionary<ulong, NetworkPlayerData> _playersData;

        public bool ShowSelectionIfOwned = false;
        public RectTransform Selection;
        public GameObject ServerBlock;

        public SessionController SessionController
        {
            get
            {
                // Unity's null check is also true for a destroyed controller, which triggers a
                // fresh search. If none exists the property returns null, and SetPlatformMode then
                // throws.
                if (!_sessionController)
                {
                    _sessionController = FindObjectOfType<SessionController>();
                }

                return _sessionController;
            }
        }

        public void CopyServerIp()
        {
            // The transport must be a UnityTransport, or the cast throws.
            System.Windows.Forms.Clipboard.SetText(((UnityTransport)NetworkManager.Singleton.NetworkConfig.NetworkTransport).ConnectionData.Address);
        }
        
        private IEnumerator Start()
        {
            // This polls each frame until the NetworkManager has started; a host counts as both
            // server and client.
            yield return new WaitWhile(() => !NetworkManager.Singleton.IsServer && !NetworkManager.Singleton.IsClient);
            ServerBlock.gameObject.SetActive(NetworkManager.Singleton.IsServer);
            
            // A null address shows as an empty label.
            _ip.text = ((UnityTransport)NetworkManager.Singleton.NetworkConfig.NetworkTransport).ConnectionData.Address ??  "";

            if (NetworkManager.Singleton.IsServer)
            {
                _playersData = ((EvvavoNetworkManager)NetworkManager.Singleton).ConnectedPlayers;
            }

            RedrawUI();
        }

        private void StartSession()
        {
            // On clients the start button does nothing.
            if (!NetworkManager.Singleton.IsServer)
            {
                return;
            }

            ((EvvavoNetworkManager)NetworkManager.Singleton).StartProject();
        }

        private void OnDisconnected()
        {
            Application.Quit();
        }

        private void OnEnable()
        {
            ((EvvavoNetworkManager)NetworkManager.Singleton).ConnectedPlayersChanged += RedrawUI;
            ((EvvavoNetworkManager)NetworkManager.Singleton).Disconnected += OnDisconnected;

            _startSessionButton.onClick.AddListener(StartSession);
			
            // Every enable overwrites these project-wide modes, whatever they were before.
            ProjectData.PlatformMode = PlatformMode.VR;
            ProjectData.GameMode = GameMode.Default;
            // Each enable starts a new coroutine, so each enable adds another AnchorManager
            // object.
            StartCoroutine(TryInitializeRig());
        }

        private IEnumerator TryInitializeRig()
        {
            // This waits frame by frame until the input adapter singleton exists, then builds the
            // anchor manager.
            yield return new WaitWhile(() => InputAdapter.Instance == null);
            
            var anchorManagerObject = new GameObject("AnchorManager");
            anchorManagerObject.AddComponent<PlayerAnchorManager>();
        }

        private void OnDisable()
        {
            ((EvvavoNetworkManager)NetworkManager.Singleton).ConnectedPlayersChanged -= RedrawUI;
            ((EvvavoNetworkManager)NetworkManager.Singleton).Disconnected -= OnDisconnected;
            _startSessionButton.onClick.RemoveListener(StartSession);
        }

        public void SetPlatformMode(PlatformMode platformMode)
        {
            SessionController.SetPlatformMode(platformMode);
        }

        private void RedrawUI()
        {
            // Selection can be parented to an old row, so it is moved back under the root first;
            // otherwise destroying that row would destroy Selection with it.
            SelectRectTransform(null);
            foreach (var lobbyUiObject in _playersUiObjects)
            {
                Destroy(lobbyUiObject);
            }

            _playersUiObjects.Clear();

            var evvavoNetworkManager = (EvvavoNetworkManager)NetworkManager.Singleton;
            
            // The count is shown against a fixed 8, so three players read "3/8".
            _playersCounter.SetText($"{evvavoNetworkManager.ConnectedPlayers.Count}/8");
            
            foreach (var networkPlayerData in evvavoNetworkManager.ConnectedPlayers)
            {
                // Client id 0 is the server's own id in Netcode, so that entry gets the host row
                // template.
                var isHost = networkPlayerData.Key == 0;
                var playerUi = Instantiate(isHost ? _connectedHostPlayerUI : _connectedPlayerUi, _lobbyUiRoot);
                playerUi.gameObject.SetActive(true);
                var nicknameText = playerUi.GetComponentInChildren<TMP_Text>();
                _playersUiObjects.Add(playerUi);

                if (ShowSelectionIfOwned)
                {
                    if (networkPlayerData.Key == NetworkManager.Singleton.LocalClient.ClientId)
                    {
                        SelectRectTransform(playerUi.GetComponent<RectTransform>());
                    }
                }

                var disconnectButton = playerUi.GetComponentInChildren<Button>();

                // Each row's kick button is wired only on the server and only for non-host
                // players; everywhere else it is hidden. The lambda captures this iteration's
                // entry, so each button targets its own client id.
                if (disconnectButton && NetworkManager.Singleton.IsServer && !isHost)
                {
                    disconnectButton.onClick.AddListener(() =>
                    {
                        ((EvvavoNetworkManager)NetworkManager.Singleton).SendDisconnectMessage(networkPlayerData.Key);
                    });
                }
                else if (disconnectButton)
                {
                    disconnectButton.gameObject.SetActive(false);
                }

                // The nickname goes into the first TMP_Text found under the row.
                nicknameText.text = networkPlayerData.Value.Nickname;
            }
        }

        private void SelectRectTransform(RectTransform rectTransform)
        {
            // For null, the selection is hidden and parked under the list root.
            if (!rectTransform)
            {
                Selection.gameObject.SetActive(false);
                Selection.parent = _lobbyUiRoot;
            }
            else
            {
                Selection.gameObject.SetActive(true);
                Selection.parent = rectTransform;
                // Zero position and size delta make the selection match the row only when its
                // anchors stretch across the parent.
                Selection.anchoredPosition = Vector2.zero;
                Selection.sizeDelta = Vector2.zero;
            }
        }
    }
}
