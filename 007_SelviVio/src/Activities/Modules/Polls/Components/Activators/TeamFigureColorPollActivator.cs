/*
 * Each time the component is enabled, it defers PollsModule.StartTeamFigureColorPoll through
 * CallNextFrame.
 */
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;


namespace SelviVio.Activities.Modules.Polls.Components.Activators {
	public class TeamFigureColorPollActivator : MonoBehaviour {
		private void OnEnable() {
			this.CallNextFrame(PollsModule.StartTeamFigureColorPoll);
		}
	}
}
