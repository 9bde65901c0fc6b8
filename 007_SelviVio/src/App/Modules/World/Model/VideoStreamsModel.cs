/*
 * Tracks which performer objects are currently showing which video stream, and exposes two derived
 * flags: whether any stream is playing and whether any playing stream has an alternative. A start
 * replaces the performer's previous entry, so the list holds at most one entry per performer; a
 * stop or pause removes it. The flag events fire only when the recomputed value differs, while the
 * alternative-mode event fires on every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelviVio.App.Modules.World.Model.Data;
using Object = UnityEngine.Object;

namespace SelviVio.App.Modules.World.Model
{
    public static class VideoStreamsModel
    {
        /// <summary>
        /// The empty initial handlers let these events be invoked without a null check.
        /// </summary>
        public static event Action OnAlternativeModeChanged = () => { };
        public static event Action OnIsAnyStreamChanged = () => { };
        public static event Action OnHasAlternativeStreamChanged = () => { };
        
        public static bool UseAlternative { get; private set; }
        public static bool IsAnyStream { get; private set; }
        public static bool HasAlternativeStream { get; private set; }

        private static readonly List<PerformerAndVideoStream> PerformerAndVideoStreams = new List<PerformerAndVideoStream>();

        /// <summary>
        /// There is no equality check here, so setting the same value still notifies subscribers.
        /// </summary>
        public static void ChangeAlternativeMode(bool useAlternative)
        {
            UseAlternative = useAlternative;
            OnAlternativeModeChanged.Invoke();
        }

        /// <summary>
        /// Example: performer A starts a stream that has an alternative, so both flags go from
        /// false to true and both events fire, IsAnyStream's first. Null stream data still creates
        /// an entry but counts toward neither flag.
        /// </summary>
        public static void HandleVideoStart(GameObject performer, VideoStreamData videoStreamData)
        {
            ClearPerformerAndVideoStreams(performer);
            AddPerformerAndVideoStream(performer, videoStreamData);
            
            UpdateIsAnyStream();
            UpdateHasAlternativeStream();
        }

        /// <summary>
        /// For a performer with no entry, nothing changes and no events are raised.
        /// </summary>
        public static void HandleVideoStopOrPause(GameObject performer)
        {
            ClearPerformerAndVideoStreams(performer);
            
            UpdateIsAnyStream();
            UpdateHasAlternativeStream();
        }

        private static void ClearPerformerAndVideoStreams(Object performer)
        {
            PerformerAndVideoStreams.RemoveAll(p => p.Performer == performer);
        }

        private static void AddPerformerAndVideoStream(GameObject performer, VideoStreamData videoStreamData)
        {
            PerformerAndVideoStreams.Add(new PerformerAndVideoStream(performer, videoStreamData));
        }

        private static void UpdateHasAlternativeStream()
        {
            var hasAlternativeStream = PerformerAndVideoStreams.Exists(p => p.VideoStream is not null && p.VideoStream.HasAlternative);

            if (HasAlternativeStream == hasAlternativeStream)
            {
                return;
            }

            HasAlternativeStream = hasAlternativeStream;

            OnHasAlternativeStreamChanged.Invoke();
        }

        private static void UpdateIsAnyStream()
        {
            var isAnyStream = PerformerAndVideoStreams.Exists(p => p.VideoStream is not null);
            if(IsAnyStream == isAnyStream)
            {
                return;
            }

            IsAnyStream = isAnyStream;

            OnIsAnyStreamChanged.Invoke();
        }

        private class PerformerAndVideoStream
        {
            public GameObject Performer { get; }
            public VideoStreamData VideoStream { get; }

            public PerformerAndVideoStream(GameObject performer, VideoStreamData videoStream)
            {
                Performer = performer;
                VideoStream = videoStream;
            }
        }
    }
}
