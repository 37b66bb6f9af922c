using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Evvavo.Multiplayer
{
    public class NetworkPlayerData
    {
        public string Nickname;
    }

    /// <summary>
    /// The session's network: the host keeps the connected players (itself as 0) with the nicknames their
    /// clients send, and sends the list to every client whenever it changes; the host starts the project for all.
    /// </summary>
    public class EvvavoNetworkManager : NetworkManager
    {
        private const string NicknameMessage = "nickname", PlayersMessage = "players", StartMessage = "start";
        private SortedDictionary<ulong, NetworkPlayerData> _players = new SortedDictionary<ulong, NetworkPlayerData>();

        /// <summary>The name this player is shown by in the lobby.</summary>
        public string Nickname = Environment.UserName;
        public IDictionary<ulong, NetworkPlayerData> ConnectedPlayers => _players;
        public event Action ConnectedPlayersChanged;
        /// <summary>Raised on a client that lost its host (the host left, or removed it).</summary>
        public event Action Disconnected;

        private void Awake()
        {
            OnClientConnectedCallback += OnConnected;
            OnClientDisconnectCallback += OnDisconnected;
            CustomMessagingManager.RegisterNamedMessageHandler(NicknameMessage, (sender, nickname) =>
            {
                _players[sender] = new NetworkPlayerData { Nickname = nickname };
                PlayersChanged();
            });
            CustomMessagingManager.RegisterNamedMessageHandler(PlayersMessage, (sender, json) =>
            {
                _players = JsonConvert.DeserializeObject<SortedDictionary<ulong, NetworkPlayerData>>(json);
                ConnectedPlayersChanged?.Invoke();
            });
            CustomMessagingManager.RegisterNamedMessageHandler(StartMessage, (sender, text) => ProjectStarted());
        }

        public void ConnectToHost(string address)
        {
            var transport = (UnityTransport)(NetworkConfig.NetworkTransport ? NetworkConfig.NetworkTransport : GetComponent<UnityTransport>());
            transport.ConnectionData.Address = address;
            StartClient();
        }

        /// <summary>The host removes a player from the session.</summary>
        public void SendDisconnectMessage(ulong clientId) => DisconnectClient(clientId);

        /// <summary>The host starts the project for every player.</summary>
        public void StartProject()
        {
            if (!IsServer)
            {
                return;
            }
            foreach (ulong id in ConnectedClientsIds)
            {
                if (id != 0)
                {
                    CustomMessagingManager.SendNamedMessage(StartMessage, id, "");
                }
            }
            ProjectStarted();
        }

        private void ProjectStarted()
        {
            ProjectData.IsMultiplayerSceneActive = true;
            Debug.Log($"Multiplayer session started with {_players.Count} players");
        }

        private void OnConnected(ulong clientId)
        {
            if (IsServer && clientId == 0)
            {
                _players.Clear();
                _players[0] = new NetworkPlayerData { Nickname = Nickname };
                PlayersChanged();
            }
            else if (!IsServer && clientId == LocalClientId)
            {
                CustomMessagingManager.SendNamedMessage(NicknameMessage, 0, Nickname);
            }
        }

        private void OnDisconnected(ulong clientId)
        {
            if (IsServer)
            {
                if (_players.Remove(clientId))
                {
                    PlayersChanged();
                }
                return;
            }
            _players.Clear();
            // A client that never joined has the host's id 0: its refused connection is the connecting screen's to show.
            if (clientId != 0)
            {
                Disconnected?.Invoke();
            }
        }

        private void PlayersChanged()
        {
            string json = JsonConvert.SerializeObject(_players);
            foreach (ulong id in ConnectedClientsIds)
            {
                if (id != 0)
                {
                    CustomMessagingManager.SendNamedMessage(PlayersMessage, id, json);
                }
            }
            ConnectedPlayersChanged?.Invoke();
        }
    }

    /// <summary>The session's settings of this player: the platform mode it plays in.</summary>
    public class SessionController : MonoBehaviour
    {
        public void SetPlatformMode(PlatformMode platformMode) => ProjectData.PlatformMode = platformMode;
    }
}
