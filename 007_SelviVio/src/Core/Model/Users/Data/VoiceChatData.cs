/*
 * Per-user session record with DataId 6 naming the voice chat a user is in; a null or empty name
 * counts as not being in any chat.
 */
using System;
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class VoiceChatData : SessionUserData
	{
		[FirestoreProperty]
		public string VoiceChatName { get; set; } = String.Empty;

		public bool IsNotInVoiceChat => String.IsNullOrEmpty(VoiceChatName);
		public bool IsInVoiceChat => !IsNotInVoiceChat;
		
		public VoiceChatData() => DataId = 6;	
	}
}
