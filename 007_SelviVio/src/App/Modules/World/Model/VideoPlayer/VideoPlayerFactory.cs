/*
 * Returns a new AvProVideoPlayer on each call; each one creates its own player object under the
 * given holder.
 */
using UnityEngine;

namespace SelviVio.App.Modules.World.Model.VideoPlayer
{
    public static class VideoPlayerFactory
    {
        public static IVideoPlayer GetVideoPlayer(Transform holder, Material materialUnlitShared, Material materialChromakeyShared)
        {
            return new AvProVideoPlayer(holder, materialUnlitShared, materialChromakeyShared);
        }
    }
}
