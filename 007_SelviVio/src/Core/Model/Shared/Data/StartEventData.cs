/*
 * Serializable launch data for one event: the current user's profile, role mask and contact, plus
 * the event's id, names, content address, version and privacy flag. A ScriptableObject asset wraps
 * one instance. SharedModel.PrepareEventWith stores it, and SharedModel.EventId reads _eventId.
 */
using System;
using UnityEngine;

namespace SelviVio.Core.Model.Shared.Data
{
	[Serializable]
	public class StartEventData
	{
		public int _userId;
		public string _userName;
		public string _userPosition;
		public string _userCompany;
		public string _userPhotoUrl;
		public long _userPlayerRolesMask;

		public string _userEmail;

		public int _eventId;
		public string _eventLocalizationNames;
		
		public string _contentStepsAddress;

		public int _eventVersion;
		
		public bool _isPrivateEvent;
	}

	[CreateAssetMenu(fileName = "StartEventObject.asset", menuName = "selviVio/StartEventObject")]
	public class StartEventObject : ScriptableObject
	{
		public StartEventData _data;
	}
}
