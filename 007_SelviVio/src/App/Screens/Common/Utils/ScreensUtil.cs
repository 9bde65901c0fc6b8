/*
 * Form validators for sign-up and chat screens. Each returns true when its control passes.
 * Otherwise it shows the message popup with its localization id and an OK button, and returns
 * false. Text fields are checked by trimmed length only: email, name and chat name must be
 * non-empty, and the password needs at least six characters. A dropdown needs a value of at least
 * 1, so option 0 counts as not selected. A toggle must be on. Some of them are extension methods.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using TMPro;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Utils
{
    public static class ScreensUtil
    {
        private const int MinPassLength = 6;


        public static bool ValidateEmail(TMP_InputField inputField)
        {
            return Validate(inputField, "EmptyEmail");
        }

        public static bool ValidatePass(TMP_InputField inputField)
        {
            return Validate(inputField, "EmptyPass", MinPassLength);
        }
        
        public static bool ValidateName(this TMP_InputField inputField)
        {
            return Validate(inputField, "EmptyName");
        }

        public static bool ValidateCompanyCategory(this TMP_Dropdown dropdown)
        {
            return Validate(dropdown, "bdg.SelectCompanyCategory");
        }

        public static bool ValidatePrivacyPolicy(this Toggle toggle)
        {
            return Validate(toggle, "EmptyPrivacyPolicy");
        }

        public static bool ValidateChatName(TMP_InputField inputField)
        {
            return Validate(inputField, "cht.EmptyChatName");
        }

        #region Private methods

        private static bool Validate(TMP_InputField inputField, string messageId, int minLength = 1)
        {
            // Trimming first means whitespace does not count. The password "  abc  " trims to
            // length 3, which is below 6, so it fails.
            if (inputField.text.Trim().Length < minLength)
            {
                Message.Show(messageId, "cmn.Ok");

                return false;
            }

            return true;
        }
        
        private static bool Validate(Toggle toggle, string messageId)
        {
            if (!toggle.isOn)
            {
                Message.Show(messageId, "cmn.Ok");
                
                return false;
            }

            return true;
        }

        private static bool Validate(TMP_Dropdown dropdown, string messageId, int minValue = 1)
        {
            // Index 0 is treated as a placeholder. Only value 1 or higher passes.
            if (dropdown.value < minValue)
            {
                Message.Show(messageId, "cmn.Ok");

                return false;
            }

            return true;
        }

        #endregion
    }
}
