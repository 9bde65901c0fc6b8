/*
 * Voice chat events: three request kinds, each followed by its accepted and rejected outcomes
 * (values 0 to 8), then JoinRoomCommand at 9.
 */
namespace SelviVio.Core.Systems.Communication.Model.Enumerations
{
	public enum VoiceChatEventKind
	{
		Propose = 0,
		ProposeAccepted = 1,
		ProposeRejected = 2,
		Invite = 3,
		InviteAccepted = 4,
		InviteRejected = 5,
		RequestInvite = 6,
		RequestInviteAccepted = 7,
		RequestInviteRejected = 8,

		JoinRoomCommand = 9
	}
}
