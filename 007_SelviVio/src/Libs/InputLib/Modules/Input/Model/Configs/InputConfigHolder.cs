/*
 * Config holder specialized for InputConfig that adds only an explicit parameterless constructor.
 */
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;

namespace SelviVio.Libs.InputLib.Modules.Input.Model.Configs
{
    public class InputConfigHolder : ConfigHolder<InputConfig>
    {
        public InputConfigHolder() { }
    }
}
