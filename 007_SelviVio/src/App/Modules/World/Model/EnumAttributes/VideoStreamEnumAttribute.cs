/*
 * Declares the video-stream id attribute and its container without extending either base.
 */
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.App.Modules.World.Model.EnumAttributes
{
    public class VideoStreamEnumAttribute : BaseEnumAttribute
    {
    }

    public class VideoStreamEnumContainer : BaseEnumContainer<VideoStreamEnumAttribute>
    {
    }
}
