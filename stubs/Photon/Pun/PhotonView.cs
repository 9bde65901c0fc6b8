// Stand-in for Photon PUN's PhotonView, PhotonStream, PhotonMessageInfo and IPunObservable. A
// view of this client is written periodically (PhotonNetwork.SerializationRate) by calling
// OnPhotonSerializeView of its observed components with a writing stream; as there is no remote
// client, nothing is sent and nothing read back: the last written values stay on the view.
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum ViewSynchronization
    {
        Off,
        ReliableDeltaCompressed,
        Unreliable,
        UnreliableOnChange,
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonView : MonoBehaviour
    {
        [SerializeField] private int viewIdField;
        public byte Group;
        public ViewSynchronization Synchronization = ViewSynchronization.UnreliableOnChange;
        public List<Component> ObservedComponents = new List<Component>();

        private object[] _lastSerialized = Array.Empty<object>();

        public int ViewID
        {
            get => viewIdField;
            set => viewIdField = value;
        }

        /// <summary>The player who instantiated this view; null for a view placed in a scene.</summary>
        public Player Owner { get; private set; }

        public bool IsMine => Owner != null ? Owner.IsLocal : ViewID != 0 && PhotonNetwork.IsMasterClient;

        /// <summary>The host's part: what the last serialization wrote, i.e. what would have been sent.</summary>
        public IReadOnlyList<object> LastSerialized => _lastSerialized;

        /// <summary>The host's part: how many times this view was serialized.</summary>
        public int SerializedCount { get; private set; }

        internal void SetUp(int viewId, Player owner, byte group)
        {
            ViewID = viewId;
            Owner = owner;
            Group = group;
        }

        /// <summary>Writes the observed components into a new stream, in their list order.</summary>
        internal void SerializeOnce(PhotonMessageInfo info)
        {
            var stream = new PhotonStream(true, null);
            foreach (var component in ObservedComponents.ToArray())
            {
                if (component == null || component is not IPunObservable observable) continue;
                try
                {
                    observable.OnPhotonSerializeView(stream, info);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, component);
                }
            }
            _lastSerialized = stream.ToArray();
            SerializedCount++;
        }

        private void OnDestroy() => PhotonNetwork.Unregister(this);

        public override string ToString() => $"View {ViewID} on {(gameObject != null ? gameObject.name : "GO==null")} {(IsMine ? "(mine)" : "")}";
    }

    /// <summary>The values of one serialization: written with SendNext, read back in order with ReceiveNext.</summary>
    public class PhotonStream
    {
        private readonly List<object> _data;
        private int _readPosition;

        public PhotonStream(bool write, object[] incomingData)
        {
            IsWriting = write;
            _data = incomingData == null ? new List<object>() : new List<object>(incomingData);
        }

        public bool IsWriting { get; private set; }

        public int Count => _data.Count;

        public void SendNext(object obj)
        {
            if (!IsWriting)
            {
                Debug.LogError("Error: you cannot write/send to a stream that's in read mode!");
                return;
            }
            _data.Add(obj);
        }

        public object ReceiveNext()
        {
            if (IsWriting)
            {
                Debug.LogError("Error: you cannot read this stream for you are writing!");
                return null;
            }
            return _data[_readPosition++];
        }

        public object[] ToArray() => _data.ToArray();
    }

    public struct PhotonMessageInfo
    {
        private readonly int _timeInt;

        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            Sender = player;
            _timeInt = timestamp;
            photonView = view;
        }

        public readonly Player Sender;
        public readonly PhotonView photonView;

        public double SentServerTime => (uint)_timeInt / 1000.0;

        public override string ToString() => $"[PhotonMessageInfo: Sender='{Sender}' Senttime={SentServerTime}]";
    }
}
