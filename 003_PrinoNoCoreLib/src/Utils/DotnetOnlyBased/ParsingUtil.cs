/*
 * Parses tab-separated text into rows of columns and writes single rows back. On write, real
 * newlines inside a column become the marker " \ n ". On read, that marker, or a backslash
 * followed by n and a space, turns back into a newline. Lines are split only on '\n' and columns
 * only on '\t', with no quoting.
 */
using System.Collections.Generic;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class ParsingUtil
    {
        private const string ConditionalLineDelimiter = @"\n ";
        
        private const string ConditionalLineDelimiterTranslated = @" \ n ";
        
        public static List<string[]> ParseTsv(this string source)
        {
            return ParseTsv(source.Split('\n'));
        }

        public static List<string[]> ParseTsv(IEnumerable<string> lines)
        {
            var result = new List<string[]>();

            foreach (var line in lines)
            {
                var columns = line.Split('\t');

                for (var i = 0; i < columns.Length; i++)
                    columns[i] = ApplyConditionalLineDelimiters(columns[i]);
                
                result.Add(columns);
            }

            return result;
        }

        public static string CreateTsvLine(params string[] columns)
        {
            var result = new string[columns.Length];

            for (var i = 0; i < columns.Length; i++)
            {
                var column = columns[i];
                column = column.Replace("\n", ConditionalLineDelimiterTranslated);
                result[i] = column;
            }
            
            return string.Join("\t", result);
        }

        private static string ApplyConditionalLineDelimiters(string value)
        {
            // The backslash-n-space form is replaced first. The two markers do not overlap,
            // because in " \ n " a space separates the backslash from the n.
            value = value.Replace(ConditionalLineDelimiter, "\n");
                    
            return value.Replace(ConditionalLineDelimiterTranslated, "\n");
        }
    }
}
