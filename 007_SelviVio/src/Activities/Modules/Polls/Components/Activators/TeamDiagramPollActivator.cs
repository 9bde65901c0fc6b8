/*
 * Each time the component is enabled, it defers PollsModule.StartTeamDiagramPoll through
 * CallNextFrame.
 */
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;


namespace SelviVio.Activities.Modules.Polls.Components.Activators {
	public class TeamDiagramPollActivator : MonoBehaviour {
		private void OnEnable() {
			this.CallNextFrame(PollsModule.StartTeamDiagramPoll);
		}
	}
}
