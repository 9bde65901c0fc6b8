/*
 * Server-shared record with id 2, holding the list of video streams; the list starts empty rather
 * than null.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using System.Collections.Generic;

namespace SelviVio.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class VideoStreamsData : ServerSharedData
    {
        [FirestoreProperty]
        public List<VideoStreamData> VideoStreams { get; set; } = new List<VideoStreamData>();

        public VideoStreamsData()
        {
            DataId = 2;
        }
    }
}
