/*
 * Compares strings in natural order by splitting each one into alternating runs of digits and
 * non-digits. A mask is built once per string, marking each digit as "0" and every other character
 * as "_", and the comparison walks both strings run by run. Digit runs compare as long numbers,
 * and other runs compare ordinally, ignoring case. At the same position, a digit run sorts before
 * a non-digit run, and when all compared runs are equal, the string with characters left over is
 * greater.
 */
using System;
using System.Text.RegularExpressions;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class SortUtil
    {
        private const string NumericSymbol = "0";
        
        private const string NonNumericSymbol = "_";
        
        /// <summary>
        /// Natural sorting alphanumeric order, eg for comparison (in order):<br/>
        /// - 20 and 003 -> 20 > 003<br/>
        /// - aka2 and aka003 -> aka2 &lt; aka003<br/>
        /// - aka_002 and aka_a -> aka_002 &lt; aka_a<br/>
        /// - aka_10 and aka_10a -> aka_10 &lt; aka_10a<br/>
        /// - aka_2a3 and aka_10 -> aka_2a3 &lt; aka_10<br/>
        /// - aka1_3 and aka1-4 -> aka1_3 > aka1-4<br/>
        /// - 0011 and 011 -> 0011 = 011<br/>
        /// - 00a11 and 00a11 -> 00a11 = 00a11<br/>
        /// </summary>
        public static int CompareAlphanumeric(string x, string y)
        {
            var xMask = GetAlphanumericMask(x);
            var yMask = GetAlphanumericMask(y);
            var xIndex = 0;
            var yIndex = 0;
            
            return CompareAlphanumeric(x, xMask, xIndex, y, yMask, yIndex);
        }

        private static int CompareAlphanumeric(string x, string xMask, int xIndex, string y, string yMask, int yIndex)
        {
            int result;
            bool xIsNonNumeric, yIsNonNumeric;
            bool xIsNonFinished, yIsNonFinished;
            do
            {
                // The kind of each run is read from the mask at the current index. If the kinds
                // differ, false sorts before true, so the digit run comes first.
                xIsNonNumeric = xMask[xIndex].ToString().Equals(NonNumericSymbol);
                yIsNonNumeric = yMask[yIndex].ToString().Equals(NonNumericSymbol);
                
                if (xIsNonNumeric != yIsNonNumeric) return xIsNonNumeric.CompareTo(yIsNonNumeric);
                
                result = CompareAlphanumericParts(x, xMask, ref xIndex, y, yMask, ref yIndex, xIsNonNumeric, 
                                                  out xIsNonFinished, out yIsNonFinished);
                if (result != 0) return result;
            } while (xIsNonFinished && yIsNonFinished);

            // Reached once at least one string has ended with all runs equal. For "aka_10" against
            // "aka_10a", this compares false with true and gives -1.
            return xIsNonFinished.CompareTo(yIsNonFinished);
        }

        private static int CompareAlphanumericParts(string x, string xMask, ref int xIndex, string y, string yMask, 
                                                    ref int yIndex, bool isNonNumeric, out bool xIsNonFinished, 
                                                    out bool yIsNonFinished)
        {
            // A run ends where the mask switches to the other kind. For "aka2" against "aka003",
            // the first runs are "aka" in both, then 2 is compared with 3, giving -1.
            var nextSymbol = isNonNumeric ? NumericSymbol : NonNumericSymbol;
            var xPart = GetAlphanumericPart(x, xMask, xIndex, nextSymbol);
            var yPart = GetAlphanumericPart(y, yMask, yIndex, nextSymbol);

            xIndex += xPart.Length;
            yIndex += yPart.Length;
            xIsNonFinished = xIndex < x.Length;
            yIsNonFinished = yIndex < y.Length;
            
            // Leading zeros disappear when the digits are parsed, so "0011" equals "011". A digit
            // run too long for long makes long.Parse throw an OverflowException.
            return isNonNumeric ? 
                   string.Compare(xPart, yPart, StringComparison.OrdinalIgnoreCase) :
                   long.Parse(xPart).CompareTo(long.Parse(yPart));
        }

        private static string GetAlphanumericPart(string s, string mask, int index, string nextSymbol)
        {
            var next = mask.IndexOf(nextSymbol, index, StringComparison.Ordinal);
            var endIndex = next >= 0 ? next : s.Length;
            
            return s.Substring(index, endIndex - index);
        }

        private static string GetAlphanumericMask(string s)
        {
            s = Regex.Replace(s, @"[0-9]", "0");
            return Regex.Replace(s, @"[^0-9]", "_");
        }
    }
}
