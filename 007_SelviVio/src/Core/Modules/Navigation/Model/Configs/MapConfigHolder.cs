/*
 * Wraps MapConfig in the framework's generic ConfigHolder, adding no members.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Configs {
    using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;

    public class MapConfigHolder : ConfigHolder<MapConfig> {
    }
}
