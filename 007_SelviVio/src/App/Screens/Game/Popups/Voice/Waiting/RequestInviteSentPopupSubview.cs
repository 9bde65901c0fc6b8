/*
 * Waiting popup shown after asking for an invite to voice. It subscribes to the request's accepted
 * and rejected events on enable and removes them on disable.
 */
using SelviVio.Core.Systems.Communication;

namespace SelviVio.App.Screens.Game.Popups.Voice.Waiting
{
    public class RequestInviteSentPopupSubview : BaseWaitingPopupSubview
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            CommunicationSystem.OnRequestInviteVoiceAccepted += HandleAccepted;
            CommunicationSystem.OnRequestInviteVoiceRejected += HandleRejected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CommunicationSystem.OnRequestInviteVoiceAccepted -= HandleAccepted;
            CommunicationSystem.OnRequestInviteVoiceRejected -= HandleRejected;
        }
    }
}
