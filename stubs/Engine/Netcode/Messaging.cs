// Stand-in for Netcode's custom messaging: named text messages between the host and its clients, one line each over the NetworkManager stand-in's sockets.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Unity.Netcode
{
    /// <summary>The host sends to a client by its id; a client sends to the host as client 0. Handlers run on the main thread.</summary>
    public class CustomMessagingManager
    {
        private readonly NetworkManager _manager;
        internal readonly Dictionary<string, Action<ulong, string>> Handlers = new Dictionary<string, Action<ulong, string>>();

        internal CustomMessagingManager(NetworkManager manager) { _manager = manager; }

        public void RegisterNamedMessageHandler(string name, Action<ulong, string> handler) => Handlers[name] = handler;

        public void SendNamedMessage(string name, ulong clientId, string text) => _manager.SendLine(clientId, "msg " + name + " " + text.Replace("\n", " "));
    }

    public partial class NetworkManager
    {
        private CustomMessagingManager _messaging;
        public CustomMessagingManager CustomMessagingManager => _messaging ??= new CustomMessagingManager(this);

        internal void SendLine(ulong clientId, string line)
        {
            TcpClient target = IsServer ? (_clients.TryGetValue(clientId, out TcpClient c) ? c : null) : clientId == 0 ? _server : null;
            if (target == null) return;
            try { Send(target, line); } catch (Exception) { }
        }

        private void Received(ulong sender, string line)
        {
            if (!line.StartsWith("msg ")) return;
            int space = line.IndexOf(' ', 4);
            string name = space < 0 ? line.Substring(4) : line.Substring(4, space - 4);
            if (CustomMessagingManager.Handlers.TryGetValue(name, out Action<ulong, string> handler))
                handler(sender, space < 0 ? "" : line.Substring(space + 1));
        }
    }
}
