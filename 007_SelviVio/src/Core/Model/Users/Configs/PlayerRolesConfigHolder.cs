/*
 * Config holder for PlayerRolesConfig, marked IWithEnumAttributes because its id lists carry
 * PlayerRoleEnum attributes.
 */
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Core.Model.Users.Configs
{
	public class PlayerRolesConfigHolder : ConfigHolder<PlayerRolesConfig>, IWithEnumAttributes
	{
	}
}
