/*
 * Firestore-mapped description of one video stream: a primary URL and an optional alternative URL,
 * playback values, chromakey settings and a server start time.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;

namespace SelviVio.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class VideoStreamData : SerializedData
    {
        [FirestoreProperty]
        public string DirectUrl { get; set; } = string.Empty;

        [FirestoreProperty]
        public string DirectUrlAlternative { get; set; } = string.Empty;

        [FirestoreProperty]
        public int VideoId { get; set; }

        [FirestoreProperty]
        public int Height { get; set; }

        [FirestoreProperty]
        public float Volume { get; set; }

        [FirestoreProperty]
        public float Time { get; set; }

        [FirestoreProperty]
        public ChromakeyShaderData ChromakeyShaderData { get; set; }

        [FirestoreProperty]
        public bool IsLoop { get; set; }

        [FirestoreProperty]
        public double StartServerTime { get; set; }

        /// <summary>
        /// True for any non-empty alternative URL.
        /// </summary>
        public bool HasAlternative => !string.IsNullOrEmpty(DirectUrlAlternative);

        /// <summary>
        /// True only when DirectUrl ends with .m3u8: stream.m3u8 gives true, while clip.mp4 or an
        /// empty URL gives false.
        /// </summary>
        public bool IsVideoStream()
        {
            if (string.IsNullOrEmpty(DirectUrl))
            {
                return false;
            }

            return DirectUrl.EndsWith(".m3u8");
        }
    }
}
