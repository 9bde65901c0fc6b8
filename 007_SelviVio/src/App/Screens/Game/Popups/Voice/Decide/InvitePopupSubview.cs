/*
 * Decide popup for an incoming voice invite; accept and reject go to the communication system's
 * invite methods.
 */
using System;
using SelviVio.Core.Systems.Communication;

namespace SelviVio.App.Screens.Game.Popups.Voice.Decide
{
    public class InvitePopupSubview : BaseDecidePopupSubview
    {
        protected override Action<int> AcceptMethod => CommunicationSystem.AcceptInviteToVoice;
        protected override Action<int> RejectMethod => CommunicationSystem.RejectedInviteToVoice;
    }
}
