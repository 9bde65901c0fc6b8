/*
 * Decide popup for an incoming voice proposal; the user id goes to the communication system's
 * accept or reject propose methods.
 */
using System;
using SelviVio.Core.Systems.Communication;

namespace SelviVio.App.Screens.Game.Popups.Voice.Decide
{
    public class VoiceProposedPopupSubview : BaseDecidePopupSubview
    {
        protected override Action<int> AcceptMethod => CommunicationSystem.AcceptVoicePropose;
        protected override Action<int> RejectMethod => CommunicationSystem.RejectedVoicePropose;
    }
}
