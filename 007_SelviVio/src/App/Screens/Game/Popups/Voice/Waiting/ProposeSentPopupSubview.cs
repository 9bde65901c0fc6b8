/*
 * Waiting popup shown after sending a voice proposal. While enabled, it listens for the proposal
 * being accepted or rejected and hides on the stored user's answer.
 */
using SelviVio.Core.Systems.Communication;

namespace SelviVio.App.Screens.Game.Popups.Voice.Waiting
{
    public class ProposeSentPopupSubview : BaseWaitingPopupSubview
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            CommunicationSystem.OnVoiceProposeAccepted += HandleAccepted;
            CommunicationSystem.OnVoiceProposeRejected += HandleRejected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CommunicationSystem.OnVoiceProposeAccepted -= HandleAccepted;
            CommunicationSystem.OnVoiceProposeRejected -= HandleRejected;
        }
    }
}
