/*
 * Formats final poll results as tab-separated lines. GetTsvLineHeader gives the eight column
 * titles, and GetTsvLine fills the same columns in the same order from one user's stored arrays.
 */
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using System.Globalization;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Polls.Utils
{
    public static class FinalPollUtil
    {
        public static string GetTsvLineHeader()
        {
            return ParsingUtil.CreateTsvLine(
                "Email",
                "Name",
                "Position",
                "Company",
                "Result Score",
                "Time",
                "Number of Trying",
                "ActivityStartId");
        }

        /// <summary>
        /// A missing array entry becomes an empty string or zero instead of throwing, so a record
        /// that holds only an email yields the email followed by empty and zero columns. Strings 0
        /// to 3 are email, name, position and company; floats 0 and 1 are score and time; int 0 is
        /// the try count.
        /// </summary>
        public static string GetTsvLine(UniversalServerUserData result)
        {
            var stringArray = result.Data.StringArray;
            var intArray = result.Data.IntArray;
            var floatArray = result.Data.FloatArray;
            var email = stringArray.Length > 0
                ? stringArray[0]
                : string.Empty;
            var name = stringArray.Length > 1
                ? stringArray[1]
                : string.Empty;
            var position = stringArray.Length > 2
                ? stringArray[2]
                : string.Empty;
            var company = stringArray.Length > 3
                ? stringArray[3]
                : string.Empty;
            var resultPercentage = floatArray.Length > 0
                ? floatArray[0]
                : 0;
            var timeInSeconds = floatArray.Length > 1
                ? floatArray[1]
                : 0;
            var numberOfTrying = intArray.Length > 0
                ? intArray[0]
                : 0;
            // The Long field fills the last column, the activity start id.
            var startId = result.Data.Long;
            
            // The two float columns are formatted with the current culture, so the decimal
            // separator can differ between machines, for example 0.5 in one culture and 0,5 in
            // another.
            return ParsingUtil.CreateTsvLine(
                email,
                name,
                position,
                company,
                resultPercentage.ToString(NumberFormatInfo.CurrentInfo),
                timeInSeconds.ToString(NumberFormatInfo.CurrentInfo),
                numberOfTrying.ToString(),
                startId.ToString());
        }
    }
}
