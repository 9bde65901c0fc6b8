/*
 * Condition that mirrors the ShowHotKeys game setting held in the local model. It is re-checked
 * whenever a GameSettingsData event arrives.
 */
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Core.Constants;

namespace SelviVio.Core.Components.Conditions
{
    public class HotKeysCondition : BaseCondition
    {
        /// <summary>
        /// Fetched on every read instead of cached, so each check sees the settings object
        /// currently held by the model.
        /// </summary>
        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>(DataIds.GameSettings);

        protected override void AddHandlersImpl() 
        {
            LocalModel.DataEvents.AddHandler<GameSettingsData>(GameSettingsHandler);
        }

        protected override void RemoveHandlersImpl()
        {
            LocalModel.DataEvents.RemoveHandler<GameSettingsData>(GameSettingsHandler);
        }

        protected override bool IsConditionRespected()
        {
            return GameSettings.ShowHotKeys;
        }
        
        /// <summary>
        /// The payload is unused; the setting is read back through GameSettings instead.
        /// </summary>
        private void GameSettingsHandler(GameSettingsData a)
        {
            UpdateStateImpl();
        }
    }
}
