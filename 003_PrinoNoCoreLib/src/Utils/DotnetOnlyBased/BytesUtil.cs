using System;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    /// <summary>
    /// The codec that StringUtil.Transform and DeTransform hide strings with is not part of this
    /// build, so both of its methods throw; nothing else in the game calls them.
    /// </summary>
    public static class BytesUtil
    {
        public static byte[] Transform(byte[] bytes)
        {
            throw new NotSupportedException("The string-hiding codec is not part of this build.");
        }

        public static byte[] DeTransform(byte[] bytes)
        {
            throw new NotSupportedException("The string-hiding codec is not part of this build.");
        }
    }
}
