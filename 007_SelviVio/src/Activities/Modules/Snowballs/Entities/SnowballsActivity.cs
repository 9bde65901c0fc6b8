/*
 * Scoreboard activity that counts snowball hits. While it runs, it listens to
 * SnowballsModule.OnHit and adds one visual point to this activity's scoreboard for each hit.
 */
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using SelviVio.Activities.Model;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.Character.Model.Enumerations;

namespace SelviVio.Activities.Modules.Snowballs.Entities
{
    public class SnowballsActivity : ActivityWithScoreboard<SnowballsSettingsData>
    {
        //__________________________________________________________________________________________
        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            SnowballsModule.OnHit += HitHandler;
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();

            // Clears the Custom0 action state that SnowballsModule.ProcessProgressStarted sets, in
            // case the activity ends mid-throw. The null-conditional skips this when there is no
            // local character.
            CharacterModule.GetMyLocalCharacter()?.CharacterActionState(CharacterActionState.None);
            
            // Unsubscribing here means hits reported after the finish add no score.
            SnowballsModule.OnHit -= HitHandler;
        }
        
        //__________________________________________________________________________________________
        private void HitHandler(OtherLocalCharacterEntity character)
        {
            ScoreboardModel.AddVisualScore(ActivityId, 1, 0);
        }
    }
}
