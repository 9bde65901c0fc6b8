/*
 * Enum attribute that supplies the list of player role names for int fields tagged PlayerRoleEnum.
 * Every attribute instance returns the same static list. PlayerRoleEnumContainer is the matching
 * container type.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Model.EnumAttributes;

namespace SelviVio.Core.Model.Users.EnumAttributes
{
	public class PlayerRoleEnumAttribute : BaseEnumAttribute
	{
		private static readonly List<string> Names = new()
		{
			"Without Role",
			"SanctionsAdmin",
			"PlayerRolesAdmin",
			"WeatherAdmin",
			"SpecialObjectsAdmin",
			"ActivitiesAdmin",
			"PresentationsAdmin",
			"VideoStreamsAdmin",
			
			"SuperAdmin",
			
			"Speaker",
			"WantsAsk",
			"Ask",
		};
		
		
		public override List<string> Persistent => Names;

		public override bool CanSlidePersistent => true;
	}
	
	public class PlayerRoleEnumContainer : BaseEnumContainer<PlayerRoleEnumAttribute>
	{
	}
}
