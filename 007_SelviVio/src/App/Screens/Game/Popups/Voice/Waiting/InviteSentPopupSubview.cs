/*
 * Waiting popup shown after sending a voice invite. It listens to invite accepted and rejected
 * events only while enabled, so it hides when the invited user answers.
 */
using SelviVio.Core.Systems.Communication;

namespace SelviVio.App.Screens.Game.Popups.Voice.Waiting
{
    public class InviteSentPopupSubview : BaseWaitingPopupSubview
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            CommunicationSystem.OnInviteToVoiceAccepted += HandleAccepted;
            CommunicationSystem.OnInviteToVoiceRejected += HandleRejected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CommunicationSystem.OnInviteToVoiceAccepted -= HandleAccepted;
            CommunicationSystem.OnInviteToVoiceRejected -= HandleRejected;
        }
    }
}
