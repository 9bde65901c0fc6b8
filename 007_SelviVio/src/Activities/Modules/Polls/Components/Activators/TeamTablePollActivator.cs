/*
 * Each time the component is enabled, it defers PollsModule.StartTeamTablePoll through
 * CallNextFrame.
 */
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;


namespace SelviVio.Activities.Modules.Polls.Components.Activators {
	public class TeamTablePollActivator : MonoBehaviour {
		private void OnEnable() {
			this.CallNextFrame(PollsModule.StartTeamTablePoll);
		}
	}
}
