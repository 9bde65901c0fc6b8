/*
 * Each time it is enabled, only the _isMine copy schedules CharacterModule.DeactivateFeature for
 * its kind after _duration seconds.
 */
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Modules.Character.Components.Common.Features {
    public class AutoDeactivateFeature : BaseFeature {
        [SerializeField] private float _duration = 5f;

        protected virtual void OnEnable() {
            if (_isMine) {
                CoroutinesUtil.CallAfter(_duration, this, () => { CharacterModule.DeactivateFeature(_kind); });
            }
        }
    }
}
