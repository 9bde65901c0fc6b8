/*
 * Fills user and chat-channel badge views: name and info texts, plus photo loaders keyed by "u"
 * with the user id or "c" with the channel name. Text fields may be null and are then skipped. A
 * private channel's name is parsed as a user id and shown as that user's badge, so its name must
 * be an integer. Company category ids come from the badges config.
 */
using System.Linq;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Configs;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Chat.Model.Data;
using TMPro;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Config;
using Array = System.Array;

namespace SelviVio.App.Screens.Common.Utils
{
    // ReSharper disable once InconsistentNaming
    public static class BadgeUtil
    {
        private const int MaxShortChatName = 4;

        /// <summary>
        /// Read from ConfigModule on each access, not cached.
        /// </summary>
        private static BadgesConfig BadgesConfig => ConfigModule.GetConfig<BadgesConfig>();


        public static void Reset(TMP_Text textName, TMP_Text textInfo = null, params BaseLoadingHelper[] loadingHelpers)
        {
            SetIfExist(textName, string.Empty);
            SetIfExist(textInfo, string.Empty);

            // Each helper's photo is hidden, and none is loaded.
            Array.ForEach(loadingHelpers, l => l.HidePhoto());
        }

        public static void Set(int userId, TMP_Text textName, TMP_Text textInfo = null, bool useInitials = false, params BaseLoadingHelper[] loadingHelpers)
        {
            var badge = UsersModel.GetBadge(userId);
            var name = useInitials ? GetInitials(badge.Name) : badge.Name;

            SetIfExist(textName, name);
            SetIfExist(textInfo, badge.GetInfo());

            Array.ForEach(loadingHelpers, l =>
            {
                l.HidePhoto();
                // Hiding first clears the previous photo while the new one loads under the key "u"
                // plus the user id.
                l.Set("u" + userId, badge.PhotoUrl);
            });
        }

        public static void Set(VisibleChannel channel, TMP_Text textName, TMP_Text textInfo, bool useShort, LoadingHelperUi helper)
        {
            if (channel.IsPublic)
            {
                helper.HidePhoto();
                helper.Set("c" + channel.ChannelName, channel.AvatarAddress);

                SetIfExist(textName, useShort ? GetShort(channel.ShownName) : channel.ShownName);
                SetIfExist(textInfo, string.Empty);
            }
            else
            {
                // A non-public channel's name must be an integer user id, or int.Parse throws.
                // useShort becomes useInitials, so the short form of a user is their initials.
                Set(int.Parse(channel.ChannelName), textName, textInfo, useShort, helper);
            }
        }

        public static string GetCompanyCategoryId(BadgeData badge)
        {
            if (BadgesConfig.HasCompanyCategories)
            {
                int index = badge.CompanyCategory;
                // When the last category means "other" and the badge has a non-empty special
                // category, that free text replaces the config id. A null SpecialCategory makes
                // the test false.
                if (BadgesConfig._useLastCategoryAsOther && index == BadgesConfig.LastIndex && badge.SpecialCategory?.Length > 0)
                    return badge.SpecialCategory;

                // The index is used unchecked. A category outside the config's id array throws.
                return BadgesConfig._companyCategoriesIds[index];
            }

            return string.Empty;
        }

        private static string GetInitials(string name)
        {
            // The name is split on single spaces, so repeated spaces leave empty parts, and each
            // empty part becomes a space. "Anna  Maria" gives 'A', ' ', 'M', and the result is "A.
            // .M.".
            var parts = name.Trim().Split(' ').Select(s => s.Length > 0 ? s[0] : ' ');
            return string.Join(".", parts) + ".";
        }

        private static string GetShort(string name)
        {
            name = name.Trim();

            if (name.Length > 0)
            {
                // The name is cut to at most four characters: "Developers" becomes "Deve", and
                // "Bo" stays "Bo".
                int length = Mathf.Min(name.Length, MaxShortChatName);

                return name.Substring(0, length);
            }
            else
            {
                return string.Empty;
            }
        }

        private static void SetIfExist(TMP_Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }
    }
}
