/*
 * Formats seconds as minutes and seconds, wraps BytesUtil.Transform and BytesUtil.DeTransform
 * between UTF-8 strings and Base64 text, and provides a reusable ordinal string comparer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class StringUtil
    {
        public static readonly StringOrdinalComparer OrdinalComparer = new StringOrdinalComparer();
        
        public static string GetTimeMmSs(float seconds)
        {
            // Only the minutes component of the TimeSpan is shown and hours drop out, so 3725
            // seconds gives "02:05".
            return TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
        }
        
        public static string Transform(string input)
        {
            return Convert.ToBase64String(BytesUtil.Transform(Encoding.UTF8.GetBytes(input)));
        }
        
        public static string DeTransform(string input)
        {
            var bytes = BytesUtil.DeTransform(Convert.FromBase64String(input));
            return Encoding.UTF8.GetString(bytes);
        }
        
        public static long DeTransformToLong(string input)
        {
            // A failed parse leaves answer at 0, so text that is not a number yields 0.
            long.TryParse(DeTransform(input), out var answer);
            return answer;
        }
        
        public class StringOrdinalComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return string.CompareOrdinal(x, y);
            }
        }
    }
}
