namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    /// <summary>
    /// A long used as a set of bit indices 0 to 63.
    /// </summary>
    public static class BitMaskUtil
    {
        public static long Add(long mask, int bit)
        {
            return mask | (1L << bit);
        }

        public static long Remove(long mask, int bit)
        {
            return mask & ~(1L << bit);
        }

        public static bool Contains(long mask, int bit)
        {
            return (mask & (1L << bit)) != 0;
        }
    }
}
