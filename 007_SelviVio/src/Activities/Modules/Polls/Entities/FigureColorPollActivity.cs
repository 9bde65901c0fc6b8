/*
 * Starts a figure-and-color poll: on activity start it forwards the inspector-assigned sprites and
 * colors, the captain role and the current start id to PollsModule.HandleFigureColorStarted.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Entities
{
    public class FigureColorPollActivity : ActivityWithSettings<FigureColorSettingsData>
    {
        [SerializeField] private List<Sprite> _sprites;
        [SerializeField] private List<Color> _colors;
        [SerializeField, PlayerRoleEnum] private int _playerRoleCaptain;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            // The lists are handed over by reference, so the poll data and this component share
            // the same List instances; FigureColorSettingsData adds nothing that is read here.
            PollsModule.HandleFigureColorStarted(new FigureColorPollData()
            {
                Sprites = _sprites,
                Colors = _colors,
                ActivityStartId = ActivitiesUtil.GetActivityStartId(ActivityId),
                PlayerRoleCaptain = _playerRoleCaptain,
            });
        }
    }
}
