/*
 * Joins the voice zone described by _data while the conditions in the required ConditionsContainer
 * are respected, leaves it otherwise, and also leaves it whenever the component is disabled.
 */
namespace SelviVio.Core.Services.Voice.Components
{
	using UnityEngine;
	using PrinoNo.CoreLib.Components.Conditions;
    using PrinoNo.EnumLib.Model.Interfaces;
	using Model.Data;

    [RequireComponent(typeof(ConditionsContainer))]
	public class VoiceZone : BaseConditionsHandler, IWithEnumAttributes 
	{
        [SerializeField] private VoiceZoneData _data = new VoiceZoneData();
        protected override void HandleState()
        {
	        if (_conditions.AreRespected)
	        {
		        VoiceService.JoinVoiceZoneIfNeed(_data);
	        }
	        else
	        {
		        VoiceService.LeaveVoiceZoneIfNeed(_data);
	        }
        }
        private void OnDisable()
        {
	        // Leaves regardless of current condition state, so disabling never keeps a joined zone
	        // active.
	        VoiceService.LeaveVoiceZoneIfNeed(_data);
        }
    }
}
