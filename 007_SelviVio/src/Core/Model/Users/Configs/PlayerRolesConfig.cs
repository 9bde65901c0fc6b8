/*
 * Serializable lists of role ids that grant the global voice and global network roles; UsersModel
 * passes a user when they hold any one of the listed ids.
 */
using System;
using System.Collections.Generic;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine;

namespace SelviVio.Core.Model.Users.Configs
{
	[Serializable]
	public class PlayerRolesConfig
	{
		[PlayerRoleEnum][SerializeField] public List<int> _globalVoiceRoleIds = new() { 9, 11	}; 
		[PlayerRoleEnum][SerializeField] public List<int> _globalNetworkRoleIds = new() { 9 };
	}
}
