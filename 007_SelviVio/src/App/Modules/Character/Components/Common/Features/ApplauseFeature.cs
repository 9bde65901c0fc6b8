/*
 * On enable, plays one random clip and adds itself to the ApplauseModel count; on disable, removes
 * that count, so the model tracks active applause features. base.OnEnable also schedules
 * deactivation.
 */
using System.Collections.Generic;
using SelviVio.App.Modules.Character.Model;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.App.Modules.Character.Components.Common.Features {
    public class ApplauseFeature : AutoDeactivateFeature {
        [SerializeField] private List<AudioSource> _audioSources; 
        
        protected override void OnEnable() {
            base.OnEnable();
            _audioSources.GetRandomFrom().Play();
            ApplauseModel.IncrementNumApplause();
        }

        private void OnDisable() {
            ApplauseModel.DecrementNumApplause();
        }
    }
}
