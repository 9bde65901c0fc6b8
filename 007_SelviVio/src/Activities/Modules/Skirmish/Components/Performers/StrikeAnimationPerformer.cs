/*
 * Plays the strike animation on the local character. Applying inventory item 0 in this activity
 * sets the Custom0 action state and raises a flag. On each player-loop tick, once the item can be
 * applied again, the state is reset to None and the flag is cleared. The flag makes the reset
 * happen once per strike rather than every tick.
 */
using SelviVio.Activities.Components;
using SelviVio.Activities.Model;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Activities.Modules.Skirmish.Components.Performers {

    public class StrikeAnimationPerformer : BaseActivityComponent, IUpdateLooped {
        private bool _wasAnimationStarted;

        void IUpdateLooped.ProcessUpdate() {
            if (InventoryModel.GetInventoryItem(ActivityId, 0).CanApply && _wasAnimationStarted) {
                // A missing local character is skipped, but the flag is still updated.
                CharacterModule.GetMyLocalCharacter()?.CharacterActionState(CharacterActionState.None);
                _wasAnimationStarted = false;
            }
        }

        private void OnEnable() {
            PlayerLoopModule.Add(this);
            InventoryModel.OnInventoryItemApplied += InventoryItemAppliedHandler;
        }

        private void OnDisable() {
            PlayerLoopModule.Remove(this);
            InventoryModel.OnInventoryItemApplied -= InventoryItemAppliedHandler;
        }

        private void InventoryItemAppliedHandler(int activityId, int itemId) {
            if (activityId == ActivityId && itemId == 0) {
                CharacterModule.GetMyLocalCharacter()?.CharacterActionState(CharacterActionState.Custom0);
                _wasAnimationStarted = true;
            }
        }
    }

}
