// Stand-in for the NativeCamera plugin (global namespace): there is no camera app. TakePicture
// answers, on a later frame, with the photo file the host has set, or with null (the user
// cancelled) when none is set.
using UnityEngine;

public static class NativeCamera
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2,
    }

    public enum PreferredCamera
    {
        Default = -1,
        Rear = 0,
        Front = 1,
    }

    public delegate void CameraCallback(string path);

    /// <summary>The host's part: the file that every picture taken answers with; null means the user cancels.</summary>
    public static string PicturePathForTests { get; set; }

    public static Permission TakePicture(CameraCallback callback, int maxSize = -1, bool saveAsJPEG = true,
        PreferredCamera preferredCamera = PreferredCamera.Default)
    {
        var path = PicturePathForTests;
        if (callback != null) Host.MainThreadContext.Instance.Post(_ => callback(path), null);
        return Permission.Granted;
    }
}
