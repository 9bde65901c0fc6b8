/*
 * Routes voice communication events to popups. While enabled, it subscribes to six communication
 * system events and removes the same six when disabled. Three incoming events (a proposal, an
 * invite, an invite request) open the matching decide popup with the sender's id. Three sent
 * events open the matching waiting popup with the other user's id. Each handler only calls Show on
 * its serialized popup, so every popup field must be assigned.
 */
using SelviVio.App.Screens.Game.Popups.Voice.Decide;
using SelviVio.App.Screens.Game.Popups.Voice.Waiting;
using SelviVio.Core.Systems.Communication;
using UnityEngine;

namespace SelviVio.App.Screens.Game.Popups.Voice
{
    public class VoicePopups : MonoBehaviour
    {
        [SerializeField] private ProposeSentPopupSubview _proposeSentPopup;
        [SerializeField] private InviteSentPopupSubview _inviteSentPopup;
        [SerializeField] private RequestInviteSentPopupSubview _requestInviteSentPopup;
        [SerializeField] private VoiceProposedPopupSubview _voiceProposedPopup;
        [SerializeField] private InvitePopupSubview _invitePopup;
        [SerializeField] private InviteRequestedPopupSubview _inviteRequestedPopup;

        private void OnEnable()
        {
            CommunicationSystem.OnVoiceProposed += VoiceProposedHandler;
            CommunicationSystem.OnInviteToVoice += InviteToVoiceHandler;
            CommunicationSystem.OnInviteToVoiceRequested += InviteToVoiceRequestedHandler;
            
            CommunicationSystem.OnVoiceProposeSent += VoiceProposeSentHandler;
            CommunicationSystem.OnInviteToVoiceSent += InviteToVoiceSentHandler;
            CommunicationSystem.OnRequestInviteToVoiceSent += RequestInviteToVoiceSentHandler;
        }
         
        /// <summary>
        /// The same handlers are removed here, so a disabled or destroyed object is no longer
        /// called by the static events.
        /// </summary>
        private void OnDisable()
        {
            CommunicationSystem.OnVoiceProposed -= VoiceProposedHandler;
            CommunicationSystem.OnInviteToVoice -= InviteToVoiceHandler;
            CommunicationSystem.OnInviteToVoiceRequested -= InviteToVoiceRequestedHandler;
            
            CommunicationSystem.OnVoiceProposeSent -= VoiceProposeSentHandler;
            CommunicationSystem.OnInviteToVoiceSent -= InviteToVoiceSentHandler;
            CommunicationSystem.OnRequestInviteToVoiceSent -= RequestInviteToVoiceSentHandler;
        }

        private void VoiceProposedHandler(int userId)
        {
            _voiceProposedPopup.Show(userId);
        }

        private void InviteToVoiceHandler(int userId)
        {
            _invitePopup.Show(userId);
        }
        
        private void InviteToVoiceRequestedHandler(int userId)
        {
            _inviteRequestedPopup.Show(userId);
        }

        /// <summary>
        /// Sent events carry the other user's id, which the waiting popup later compares against
        /// accepted or rejected events.
        /// </summary>
        private void VoiceProposeSentHandler(int otherUserId)
        {
            _proposeSentPopup.Show(otherUserId);
        }

        private void InviteToVoiceSentHandler(int otherUserId)
        {
            _inviteSentPopup.Show(otherUserId);
        }
        
        private void RequestInviteToVoiceSentHandler(int otherUserId)
        {
            _requestInviteSentPopup.Show(otherUserId);
        }
    }
}
