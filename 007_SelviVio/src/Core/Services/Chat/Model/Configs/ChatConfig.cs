/*
 * Serializable chat settings that list the permanently visible channels. By default the list holds
 * one channel named "Global". ChatConfigHolder exposes these settings through the framework's
 * generic config holder.
 */
using System;
using System.Collections.Generic;
using SelviVio.Core.Services.Chat.Model.Data;
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;
using PrinoNo.EnumLib.Model.Interfaces;

namespace SelviVio.Core.Services.Chat.Model.Configs
{
    [Serializable]
    public class ChatConfig
    {
        [UnityEngine.SerializeField]
        public List<MetaVisibleChannel> _permanentVisibleChannels = new()
        {
            new() { _visibleName = "Global" }
        };
    }

    public class ChatConfigHolder : ConfigHolder<ChatConfig>, IWithEnumAttributes { }
}
