using UnityEngine;

namespace SelviVio.Libs.SerializationLib.Model.Utils
{
    /// <summary>
    /// Colours are packed as 4 bytes each in r, g, b, a order. The two array conversions return the
    /// target, resized to fit.
    /// </summary>
    public static class SerializationUtil
    {
        public static byte[] Convert(Color[] from, byte[] to)
        {
            System.Array.Resize(ref to, from.Length * 4);
            
            for (var i = 0; i < from.Length; i++)
            {
                Convert((Color32) from[i], to, i * 4);
            }

            return to;
        }

        public static Color[] Convert(byte[] from, Color[] to)
        {
            System.Array.Resize(ref to, from.Length / 4);

            for (var i = 0; i < to.Length; i++)
            {
                to[i] = Convert(from, i * 4);
            }

            return to;
        }

        /// <summary>
        /// Writes bytes index to index+3. For example, colour 2 fills bytes 8 to 11.
        /// </summary>
        public static void Convert(Color32 from, byte[] to, int index)
        {
            to[index] = from.r;
            to[index + 1] = from.g;
            to[index + 2] = from.b;
            to[index + 3] = from.a;
        }
        
        /// <summary>
        /// Reads 4 bytes from index. The caller must keep index+3 inside the array.
        /// </summary>
        public static Color32 Convert(byte[] from, int index)
        {
            return new Color32(from[index], from[index + 1], from[index + 2], from[index + 3]);
        }
    }
}
