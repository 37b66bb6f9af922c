// Stand-in for Unity Netcode for GameObjects: NetworkManager connecting editor processes over TCP (a hello line carrying the client id, then the socket's close as the disconnect).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Netcode
{
    /// <summary>
    /// Empty here, whereas Netcode's NetworkTransport declares abstract send, poll and connection
    /// members that every transport must implement.
    /// </summary>
    public abstract class NetworkTransport : MonoBehaviour { }

    public class NetworkConfig
    {
        public NetworkTransport NetworkTransport;
    }

    public class NetworkClient
    {
        public ulong ClientId;
    }

    /// <summary>
    /// The host is client 0; clients get 1, 2, ... in the order they connect. Socket threads only queue what they
    /// learn; the queue is run on the player's main thread each frame, so every callback is raised there.
    /// </summary>
    public partial class NetworkManager : MonoBehaviour
    {
        private static NetworkManager _singleton;
        /// <summary>
        /// Netcode assigns Singleton from the manager's own lifecycle; this stub instead finds the
        /// manager in the scene with FindObjectOfType on first use and caches it until that object
        /// is destroyed.
        /// </summary>
        public static NetworkManager Singleton => _singleton ? _singleton : (_singleton = FindObjectOfType<NetworkManager>());

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsConnectedClient { get; private set; }
        public NetworkClient LocalClient { get; private set; }
        public ulong LocalClientId => LocalClient?.ClientId ?? 0;
        public IReadOnlyList<ulong> ConnectedClientsIds => _clients.Keys.ToList();

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        private readonly SortedDictionary<ulong, TcpClient> _clients = new SortedDictionary<ulong, TcpClient>();
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private TcpListener _listener;
        private TcpClient _server;
        private ulong _nextId;
        private int _session;

        private UnityTransport Transport => (UnityTransport)(NetworkConfig.NetworkTransport ? NetworkConfig.NetworkTransport : GetComponent<UnityTransport>());

        public bool StartHost()
        {
            if (IsServer || IsClient) return false;
            UnityTransport.ConnectionAddressData data = Transport.ConnectionData;
            try
            {
                _listener = new TcpListener(IPAddress.Parse(data.Address), data.Port);
                _listener.Start();
            }
            catch (Exception e) when (e is SocketException || e is FormatException)
            {
                Debug.LogError("Cannot listen on " + data.Address + ":" + data.Port + ": " + e.Message);
                _listener = null;
                return false;
            }
            StartSession();
            IsServer = IsClient = IsConnectedClient = true;
            LocalClient = new NetworkClient { ClientId = 0 };
            _clients[0] = null;
            _nextId = 1;
            int session = _session;
            TcpListener listener = _listener;
            Run(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                    Enqueue(session, () => Accept(client, session));
                }
            });
            OnClientConnectedCallback?.Invoke(0);
            return true;
        }

        private void Accept(TcpClient client, int session)
        {
            ulong id = _nextId++;
            _clients[id] = client;
            try { Send(client, "hello " + id); } catch (Exception) { }
            Run(() =>
            {
                ReadLines(client, line => Enqueue(session, () => Received(id, line)));
                Enqueue(session, () => Dropped(id, client));
            });
            OnClientConnectedCallback?.Invoke(id);
        }

        private void Dropped(ulong id, TcpClient client)
        {
            if (!_clients.TryGetValue(id, out TcpClient known) || known != client) return;
            _clients.Remove(id);
            OnClientDisconnectCallback?.Invoke(id);
        }

        public bool StartClient()
        {
            if (IsServer || IsClient) return false;
            UnityTransport.ConnectionAddressData data = Transport.ConnectionData;
            StartSession();
            IsClient = true;
            int session = _session;
            var server = _server = new TcpClient();
            Run(() =>
            {
                try { server.Connect(data.Address, data.Port); }
                catch (Exception e)
                {
                    Enqueue(session, () => { Debug.LogWarning($"Cannot connect to {data.Address}:{data.Port}: {e.Message}"); Lost(); });
                    return;
                }
                ReadLines(server, line =>
                {
                    if (line.StartsWith("hello ") && ulong.TryParse(line.Substring(6), out ulong id))
                        Enqueue(session, () =>
                        {
                            LocalClient = new NetworkClient { ClientId = id };
                            IsConnectedClient = true;
                            OnClientConnectedCallback?.Invoke(id);
                        });
                    else Enqueue(session, () => Received(0, line));
                });
                Enqueue(session, Lost);
            });
            return true;
        }

        /// <summary>The client's side of a failed connection or of the server closing it (shutdown or kick).</summary>
        private void Lost()
        {
            ulong id = LocalClientId;
            Shutdown();
            OnClientDisconnectCallback?.Invoke(id);
        }

        public void DisconnectClient(ulong clientId)
        {
            // Netcode throws NotServerException when a non-server calls DisconnectClient; this
            // stub silently ignores that call, as it does for id 0 and for ids it does not hold.
            if (!IsServer || clientId == 0 || !_clients.TryGetValue(clientId, out TcpClient client)) return;
            _clients.Remove(clientId);
            client.Close();
            OnClientDisconnectCallback?.Invoke(clientId);
        }

        public void Shutdown()
        {
            _session++;
            _listener?.Stop();
            _listener = null;
            foreach (TcpClient c in _clients.Values) c?.Close();
            _clients.Clear();
            _server?.Close();
            _server = null;
            IsServer = IsClient = IsConnectedClient = false;
            LocalClient = null;
        }

        private void StartSession()
        {
            _session++;
            if (!GetComponent<NetworkEvents>()) gameObject.AddComponent<NetworkEvents>();
        }

        private void Enqueue(int session, Action action) => _queue.Enqueue(() => { if (session == _session) action(); });

        internal void RunQueued()
        {
            while (_queue.TryDequeue(out Action action)) action();
        }

        private static void Run(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();

        private static void Send(TcpClient client, string line)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(line + "\n");
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        private static void ReadLines(TcpClient client, Action<string> onLine)
        {
            try
            {
                var reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null) onLine(line);
            }
            catch (Exception) { }
        }

        private void OnDestroy()
        {
            Shutdown();
            if (_singleton == this) _singleton = null;
        }

        internal override string Describe()
        {
            if (IsServer) return $"network host, clients {string.Join(",", _clients.Keys)}";
            if (IsClient) return IsConnectedClient ? $"network client {LocalClientId}" : "network client connecting";
            return null;
        }
    }

    /// <summary>Runs the manager's queued network events once a frame on the main thread.</summary>
    internal class NetworkEvents : MonoBehaviour
    {
        private void Update() => GetComponent<NetworkManager>()?.RunQueued();
    }
}
