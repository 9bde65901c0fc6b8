/*
 * Binds BadgesConfig into the config framework and adds no members of its own.
 */
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;

namespace SelviVio.Core.Model.Users.Configs
{
	public class BadgesConfigHolder : ConfigHolder<BadgesConfig>
	{
	}
}
