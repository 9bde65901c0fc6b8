/*
 * Builds random passwords with a cryptographic generator: letters first, then digits. The
 * alphabets leave out 0, i, l and o.
 */
using System.Security.Cryptography;

namespace SelviVio.Core.Services.Server.Model.Utils
{
    public static class PasswordUtil
    {
        private const string Digits = "123456789";
        private const string Letters = "abcdefghjkmnpqrstuvwxyz";
        private static readonly string LettersUpper = Letters.ToUpper();

        public static string GeneratePassword(int lettersCount = 4, int digitsCount = 4)
        {
            var result = new char[lettersCount + digitsCount];
            for (var i = 0; i < lettersCount; i++)
            {
                // The first lettersCount / 2 letters are lowercase and the rest uppercase. With
                // the default 4, that gives two lowercase, two uppercase, then four digits; with
                // 5, two lowercase and three uppercase.
                var chars = i < lettersCount / 2 ? Letters : LettersUpper;
                result[i] = chars[RandomNumberGenerator.GetInt32(0, chars.Length)];
            }

            for (var i = 0; i < digitsCount; i++)
            {
                result[lettersCount + i] = Digits[RandomNumberGenerator.GetInt32(0, Digits.Length)];
            }

            return new string(result);
        }
    }
}
