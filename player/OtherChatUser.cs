using System.Collections.Generic;
using System.Linq;
using ChatServer;
using SelviVio.Libs.SerializationLib.Model.Data;
using UnityEngine;

namespace SelviVio.Player
{
    /// <summary>
    /// Another user of the chat on its own stand-in client, as the player's other attendees and
    /// the tests' other users are.
    /// </summary>
    public class OtherChatUser : IChatClientListener
    {
        public readonly ChatClient Client;
        public readonly List<(string channel, SerializedData data)> Received = new List<(string, SerializedData)>();

        public OtherChatUser(int userId, params string[] channelNames)
        {
            Client = new ChatClient(this);
            Client.Connect(userId.ToString());
            Client.Service();
            Client.Subscribe(channelNames);
        }

        public void Publish(string channelName, SerializedData data) => Client.PublishMessage(channelName, SerializedData.Serialize(data));

        public void SendTo(int userId, SerializedData data) => Client.SendPrivateMessage(userId.ToString(), SerializedData.Serialize(data));

        public T Last<T>() where T : SerializedData => Received.Select(r => r.data).OfType<T>().LastOrDefault();

        /// <summary>Runs frames of the game and serves this client, so messages go both ways.</summary>
        public void Exchange()
        {
            for (var i = 0; i < 3; i++)
            {
                Host.Frame();
                Client.Service();
            }
        }

        void IChatClientListener.OnConnected()
        {
        }

        void IChatClientListener.OnMessage(string channelName, string senderId, object message)
            => Received.Add((channelName, SerializedData.Deserialize(message)));

        void IChatClientListener.OnPrivateMessage(string channelName, string senderId, object message)
            => Received.Add((channelName, SerializedData.Deserialize(message)));
    }
}
