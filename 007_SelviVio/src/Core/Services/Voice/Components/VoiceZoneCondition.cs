/*
 * Condition whose state is re-evaluated on each VoiceService.OnVoiceZoneState event, respected
 * when the service's in-zone flag equals the configured expectation.
 */
namespace SelviVio.Core.Services.Voice.Components
{
	using UnityEngine;
    using PrinoNo.CoreLib.Components.Conditions;

	public class VoiceZoneCondition : BaseCondition
	{
        /// <summary>
        /// Set to false to make the condition respected while outside a voice zone.
        /// </summary>
        [SerializeField] private bool _isInVoiceZone = true;
        protected override void AddHandlersImpl()
        {
            VoiceService.OnVoiceZoneState += UpdateStateImpl;
        }
        protected override void RemoveHandlersImpl()
        {
            VoiceService.OnVoiceZoneState -= UpdateStateImpl;
        }
        protected override bool IsConditionRespected() => VoiceService.IsInVoiceZone == _isInVoiceZone;
    }
}
