/*
 * Turns a bool into an int: 1 or 0, or two chosen values.
 */
namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class BoolUtil
    {
        public static int GetInt(this bool value)
        {
            return value ? 1 : 0;
        }

        public static int GetInt(this bool value, int ifTrue, int ifFalse)
        {
            return value ? ifTrue : ifFalse;
        }
    }
}
