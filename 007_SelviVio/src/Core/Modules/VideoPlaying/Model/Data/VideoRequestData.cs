/*
 * Describes one video request: who asked, the URL, whether it loops, when it was requested, and a
 * start offset, where a negative offset means none.
 */
using UnityEngine;

namespace SelviVio.Core.Modules.VideoPlaying.Model.Data
{
    public class VideoRequestData
    {
        public Object Consumer {get; set;}
        public string Url {get; set;}
        public bool IsLoop {get; set;} = false;
        public float TimeOffset {get; set;} = -1f;
        public float RequestTime {get; set;}
        public bool UseTimeOffset => TimeOffset >= 0f;
    }
}
