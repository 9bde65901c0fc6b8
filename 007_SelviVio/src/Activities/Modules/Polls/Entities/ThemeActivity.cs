/*
 * Shows each player a theme chosen by their role. On activity start it looks for the current
 * user's role among _groups. If a role is found, it picks one entry of Settings.Themes and passes
 * it with the title to PollsModule.StartTheme.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public class ThemeActivity : ActivityWithSettings<ThemeSettingsData>
    {
        [PlayerRoleEnum, SerializeField] private List<int> _groups;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            var playerRole = UsersModel.GetPlayerRoleFrom(UsersModel.CurrentUserId, _groups);
            
            // Users whose role is not found get no theme and no popup.
            if (playerRole.HasValue)
            {
                // The offset from the first group role wraps around Themes. For example, groups
                // {3, 4, 5}, role 5 and IndexOffset 1 give 1 + 5 - 3 = 3, and with two themes 3 %
                // 2 selects Themes[1].
                var index = Settings.IndexOffset + playerRole.Value - _groups[0];
                
                var themePollData = new ThemeData()
                {
                    Title = Settings.Title,
                    Theme = Settings.Themes[index % Settings.Themes.Length]
                };
                
                PollsModule.StartTheme(themePollData);
            }
        }
    }
}
