/*
 * Serializable world settings read through a config holder; WorldModule applies the start volume
 * to video streams during Init.
 */
using System;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Config.Model.Configs;

namespace SelviVio.App.Modules.World.Model.Configs
{
    [Serializable]
    public class WorldConfig
    {
        [SerializeField] public float _startVideoStreamsVolume = 0.3f;
    }

    public class WorldConfigHolder : ConfigHolder<WorldConfig>
    {
    }
}
