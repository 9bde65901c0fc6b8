/*
 * Overrides the local character's third-person position while enabled and restores it when
 * disabled.
 */
using SelviVio.App.Modules.Character;
using UnityEngine;

namespace SelviVio.Activities.Components.Helpers
{
    public class ThirdPersonOverrideHelper : MonoBehaviour
    {
        [SerializeField] private Vector3 _positionToOverride = new Vector3(-0.6f, 1.5f, -1.2f);

        private void OnEnable()
        {
            ApplyOverride();
        }

        /// <summary>
        /// Applied again in Start as well as OnEnable. The ?. skips the call while no local
        /// character exists.
        /// </summary>
        private void Start()
        {
            ApplyOverride();
        }

        private void OnDisable()
        {
            CharacterModule.GetMyLocalCharacter()?.RestoreThirdPersonPosition();
        }
        
        private void ApplyOverride()
        {
            CharacterModule.GetMyLocalCharacter()?.OverrideThirdPersonPosition(_positionToOverride);
        }
    }
}
