/*
 * A Storage metadata change that marks an uploaded object as a PNG image.
 */
using Firebase.Storage;

namespace SelviVio.Core.Services.Server.Constants
{
    public static class ServerMetadata
    {
        public static readonly MetadataChange ImagePng = new MetadataChange
        {
            ContentType = "image/png"
        };
    }
}
