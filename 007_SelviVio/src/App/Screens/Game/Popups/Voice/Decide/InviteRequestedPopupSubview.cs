/*
 * Decide popup for another user's request for a voice invite; its answers go to the communication
 * system's request-invite methods.
 */
using System;
using SelviVio.Core.Systems.Communication;

namespace SelviVio.App.Screens.Game.Popups.Voice.Decide
{
    public class InviteRequestedPopupSubview : BaseDecidePopupSubview
    {
        protected override Action<int> AcceptMethod => CommunicationSystem.AcceptRequestInviteToVoice;
        protected override Action<int> RejectMethod => CommunicationSystem.RejectedRequestInviteToVoice;
    }
}
