// Stand-in for the NativeGallery plugin (global namespace): there is no gallery app.
// GetImageFromGallery answers, on a later frame, with the file the host has set, or with null
// (the user cancelled). LoadImageAtPath really reads the file: a PNG is decoded into the
// texture's pixels (Texture2D.LoadImage), a JPEG gives a blank grey texture of its size (no JPEG
// decoder), anything else gives null.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2,
    }

    public delegate void MediaPickCallback(string path);

    /// <summary>The host's part: the file that every pick from the gallery answers with; null means the user cancels.</summary>
    public static string PickedPathForTests { get; set; }

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        var path = PickedPathForTests;
        if (callback != null) Host.MainThreadContext.Instance.Post(_ => callback(path), null);
        return Permission.Granted;
    }

    /// <summary>The image at the path as a texture (scaled down to fit maxSize when positive), or null when it is not an image.</summary>
    public static Texture2D LoadImageAtPath(string path, int maxSize = -1, bool markTextureNonReadable = true,
        bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
        byte[] bytes;
        try
        {
            bytes = File.ReadAllBytes(path);
        }
        catch (IOException)
        {
            return null;
        }

        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, generateMipmaps) { name = Path.GetFileNameWithoutExtension(path) };
        if (!texture.LoadImage(bytes))
        {
            var size = JpegSize(bytes);
            if (size == null) return null;
            texture.Resize(size.Value.width, size.Value.height);
            var grey = new Color32[size.Value.width * size.Value.height];
            Array.Fill(grey, new Color32(128, 128, 128, 255));
            texture.SetPixels32(grey);
        }

        int width = texture.width, height = texture.height;
        if (maxSize > 0 && Math.Max(width, height) > maxSize)
        {
            var scale = (double)maxSize / Math.Max(width, height);
            var newWidth = Math.Max(1, (int)(width * scale));
            var newHeight = Math.Max(1, (int)(height * scale));
            var pixels = texture.GetPixels32();
            var scaled = new Color32[newWidth * newHeight];
            for (var y = 0; y < newHeight; y++)
                for (var x = 0; x < newWidth; x++)
                    scaled[y * newWidth + x] = pixels[(y * height / newHeight) * width + x * width / newWidth];
            texture.Resize(newWidth, newHeight);
            texture.SetPixels32(scaled);
        }
        texture.Apply();
        return texture;
    }

    /// <summary>The size in a JPEG's frame header, or null when the data is not a JPEG.</summary>
    private static (int width, int height)? JpegSize(byte[] bytes)
    {
        if (bytes.Length < 4 || bytes[0] != 0xFF || bytes[1] != 0xD8) return null;
        for (var at = 2; at + 9 < bytes.Length;)
        {
            if (bytes[at] != 0xFF) return null;
            var marker = bytes[at + 1];
            if (marker == 0xFF)
            {
                at++;
                continue;
            }
            var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
            if (isFrame)
            {
                var height = (bytes[at + 5] << 8) | bytes[at + 6];
                var width = (bytes[at + 7] << 8) | bytes[at + 8];
                return width > 0 && height > 0 ? (width, height) : null;
            }
            at += 2 + ((bytes[at + 2] << 8) | bytes[at + 3]);
        }
        return null;
    }
}
