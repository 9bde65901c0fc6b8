/*
 * Static relay for snowball gameplay. Callers report when a throw's progress starts or finishes
 * and when another character is hit. The module sets the local character's action state and raises
 * the matching event.
 */
using System;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Modules.Character.Model.Enumerations;

namespace SelviVio.Activities.Modules.Snowballs
{
    public class SnowballsModule : BaseActivitiesModule<SnowballsModule>
    {
        /// <summary>
        /// Each event starts with an empty handler, so Invoke does not throw when no one has
        /// subscribed.
        /// </summary>
        public static event Action OnSnowballProgressStarted = () => { };
        public static event Action OnSnowballProgressFinished = () => { };
        
        public static event Action<OtherLocalCharacterEntity> OnHit = _ => { };

        public static void ProcessProgressStarted()
        {
            CharacterModule.GetMyLocalCharacter()?.CharacterActionState(CharacterActionState.Custom0);
            
            OnSnowballProgressStarted.Invoke();
        }

        public static void ProcessProgressFinished()
        {
            CharacterModule.GetMyLocalCharacter()?.CharacterActionState(CharacterActionState.None);
            
            OnSnowballProgressFinished.Invoke();
        }
        
        public static void ProcessHit(OtherLocalCharacterEntity character)
        {
            OnHit.Invoke(character);
        }
    }
}
