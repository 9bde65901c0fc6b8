/*
 * Serializable overhead-map settings: an optional custom prefab, which stops NavigationModule from
 * rendering its own texture when set, plus the texture height and the world bounds that are
 * captured.
 */
namespace SelviVio.Core.Modules.Navigation.Model.Configs {
    using System;
    using UnityEngine;

    [Serializable]
    public class MapConfig {
        [SerializeField] [Header("If we want custom instead, we can use:")]
        public GameObject _customMapPrefab;
        [SerializeField]
        public int _mapTextureHeight = 1024;
        [SerializeField]
        public Bounds _mapBounds = new(new Vector3(280, 50, 280), new Vector3(900, 500, 800));
    }
}
