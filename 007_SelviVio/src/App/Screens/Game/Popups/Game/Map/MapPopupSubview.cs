/*
 * Map popup that passes the chosen location id to the caller's callback and then hides. With no
 * custom map prefab in the map config, Awake creates one marker per navigation location a frame
 * later, placed by its normalized map coordinates, and each enable shows the map texture. With a
 * custom prefab, each enable instantiates it, collects every MapItem inside it (inactive ones
 * included) and hooks their clicks. Each disable clears the texture and destroys any custom
 * instance.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Game.Popups.Game.Map.Items;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Modules.Navigation.Model.Configs;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.UILib.Components.Fitting;

namespace SelviVio.App.Screens.Game.Popups.Game.Map
{
    public class MapPopupSubview : Common.BasePopupSubview
    {
        /// <summary>
        /// Static, so every instance shares it; it is cleared and refilled only on the
        /// custom-prefab path.
        /// </summary>
        private static readonly List<MapItem> MapItems = new List<MapItem>();

        [SerializeField] private RawImageFitter _rawImageFitter;
        [SerializeField] private MapItem _mapItemPrefab;
        [SerializeField] private RectTransform _transformItemsContainer;
        [SerializeField] private RectTransform _transformCustomContainer;

        private Action<int> _onSelected;
        private GameObject _gameObjectCustom;
        
        private static MapConfig MapConfig => ConfigModule.GetConfig<MapConfig>();

        public void Show(Action<int> onSelected)
        {
            _onSelected = onSelected;
            
            gameObject.SetActive(true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            InitTextureOrCustom();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
             _rawImageFitter.SetTexture(null);

             GameObjectUtil.DestroyAndSetNull(ref _gameObjectCustom);
        }

        protected override void Awake()
        {
            base.Awake();

            CreateMapItemsIfNeed();
        }

        private void InitTextureOrCustom()
        {
            if (MapConfig._customMapPrefab == null)
            {
                _transformItemsContainer.gameObject.SetActive(true);
                
                _rawImageFitter.SetTexture(NavigationModule.GetMapTexture());
            }
            else
            {
                MapItems.Clear();
                
                _transformItemsContainer.gameObject.SetActive(false);

                // A fresh instance is made on each enable and destroyed in OnDisable, so markers
                // are collected again each time.
                _gameObjectCustom = Instantiate(MapConfig._customMapPrefab, _transformCustomContainer);
                _gameObjectCustom.GetComponentsInChildren(true, MapItems);
                
                MapItems.ForEach(m => m.InitHandler(MapItemClickHandler));
            }
        }

        // In order for everything to be initialized
        private void CreateMapItemsIfNeed()
        {
            if (MapConfig._customMapPrefab != null)
            {
                return;
            }

            // Creation runs one frame after Awake, so markers are placed using the container rect
            // as it is at that later point.
            this.CallNextFrame(CreateMapItems);
        }

        private void CreateMapItems()
        {
            var locations = NavigationModule.GetLocationsForMap();
            var transformContainerRect = _transformItemsContainer.rect;

            foreach (var l in locations)
            {
                var normalizedOnMap = NavigationModule.GetNormalizedOnMap(l);

                // Maps 0..1 coordinates into the container rect: for a rect from (-200,-100) of
                // size 400x200, (0.5, 0.25) becomes (0, -50).
                var normalizedPoint = Rect.NormalizedToPoint(transformContainerRect, normalizedOnMap);

                var mapItem = Instantiate(_mapItemPrefab);
                var transformMapItem = mapItem.transform;
                // Passing false keeps the prefab's local values, so the local position set next is
                // relative to the container.
                transformMapItem.SetParent(_transformItemsContainer, false);
                transformMapItem.localPosition = normalizedPoint;
                
                mapItem.InitWith(l, MapItemClickHandler);
            }
        }

        private void MapItemClickHandler(int locationId)
        {
            _onSelected?.Invoke(locationId);
            
            // The callback runs before the popup hides.
            Hide();
        }
    }
}
