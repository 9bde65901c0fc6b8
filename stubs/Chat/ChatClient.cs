// Stand-in for the outside chat server that the game's ChatService talks to, and for its client
// library: one static in-process server (ChatHub) with any number of clients. A client connects
// (answered connected on its next Service call), subscribes to and unsubscribes from channel
// names, publishes a message (any object) to a channel and sends one privately to a user id. The
// server hands a published message to every subscriber, the sender included, as real chat
// servers echo; a private message goes to every client of the target user and back to the
// sender. What a client receives waits in it until its next Service call. Nothing goes over a
// network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChatServer
{
    /// <summary>
    /// What a client tells its owner, from Service.
    /// </summary>
    public interface IChatClientListener
    {
        void OnConnected();

        void OnMessage(string channelName, string senderId, object message);

        /// <summary>
        /// A private conversation's channel is named "ownUserId:otherUserId", as the receiver sees it.
        /// </summary>
        void OnPrivateMessage(string channelName, string senderId, object message);
    }

    public class ChatClient
    {
        private readonly IChatClientListener _listener;
        private readonly Queue<Action> _received = new Queue<Action>();
        private readonly HashSet<string> _channels = new HashSet<string>();

        public ChatClient(IChatClientListener listener)
        {
            _listener = listener;
        }

        public string UserId { get; private set; }

        public bool IsConnecting { get; private set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Over zero, how many received messages a channel keeps for its owner to read later. This
        /// client keeps none once Service has handed them on, so every limit holds.
        /// </summary>
        public int MessageLimit { get; set; }

        public bool Connect(string userId)
        {
            if (IsConnecting || IsConnected)
                return false;

            UserId = userId;
            IsConnecting = true;
            return true;
        }

        /// <summary>
        /// The server forgets the client's subscriptions; what was not yet received is dropped.
        /// </summary>
        public void Disconnect()
        {
            IsConnecting = false;
            IsConnected = false;
            _channels.Clear();
            _received.Clear();
            ChatHub.Clients.Remove(this);
        }

        /// <summary>
        /// Delivers the answers and messages that arrived before this call.
        /// </summary>
        public void Service()
        {
            if (IsConnecting)
            {
                IsConnecting = false;
                IsConnected = true;
                ChatHub.Clients.Add(this);
                _listener.OnConnected();
            }

            for (var count = _received.Count; count > 0 && _received.Count > 0; count--)
                _received.Dequeue().Invoke();
        }

        public bool Subscribe(params string[] channelNames)
        {
            if (!IsConnected)
                return false;

            _channels.UnionWith(channelNames);
            return true;
        }

        public bool Unsubscribe(params string[] channelNames)
        {
            if (!IsConnected)
                return false;

            _channels.ExceptWith(channelNames);
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!IsConnected)
                return false;

            foreach (var client in ChatHub.Clients.Where(c => c._channels.Contains(channelName)))
                client._received.Enqueue(() => client._listener.OnMessage(channelName, UserId, message));
            return true;
        }

        public bool SendPrivateMessage(string userId, object message)
        {
            if (!IsConnected)
                return false;

            foreach (var client in ChatHub.Clients.Where(c => c == this || c.UserId == userId))
            {
                var channelName = client.UserId + ":" + (client == this ? userId : UserId);
                client._received.Enqueue(() => client._listener.OnPrivateMessage(channelName, UserId, message));
            }
            return true;
        }
    }

    /// <summary>
    /// The in-process server: the connected clients.
    /// </summary>
    public static class ChatHub
    {
        internal static readonly List<ChatClient> Clients = new List<ChatClient>();

        /// <summary>The host's part: disconnects every client.</summary>
        public static void ResetAll()
        {
            foreach (var client in Clients.ToList())
                client.Disconnect();
        }
    }
}
