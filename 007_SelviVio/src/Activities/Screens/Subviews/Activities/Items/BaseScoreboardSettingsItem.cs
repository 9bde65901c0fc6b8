/*
 * Base for settings panels whose data derives from the scoreboard settings. It adds no members
 * itself.
 */
using SelviVio.Activities.Model.Data.Scoreboard;
using TMPro;
using UnityEngine;

namespace SelviVio.Activities.Screens.Subviews.Activities.Items
{
    public abstract class BaseScoreboardSettingsItem<T> : BaseSettingsItem<T> where T : BaseScoreboardSettingsData, new()
    {
    }
}
