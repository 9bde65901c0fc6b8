/*
 * Shows a name badge over another character when the local camera is within 10 units, and hides it
 * beyond that range or when badges are disabled in game settings. The component registers with the
 * player loop on enable and checks the distance each late update. On each change from hidden to
 * shown, it fills the name and info text for the character's user and updates the company category
 * block. Category materials are cloned from the renderer's material, tinted from the badges config
 * and cached statically per category.
 */
using SelviVio.App.Modules.Character.Entities;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Configs;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using Material = UnityEngine.Material;
using Object = UnityEngine.Object;
using Renderer = UnityEngine.Renderer;

namespace SelviVio.App.Modules.Character.Components.Other
{
    public class BadgePerformer : UnityEngine.MonoBehaviour, ILateUpdateLooped
    {
        [UnityEngine.SerializeField]
        private BaseLocalCharacterEntity _characterEntity;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _gameObjectBadge;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _gameObjectCategory;
        [UnityEngine.SerializeField]
        private BaseLoadingHelper _loadingHelper;
        [UnityEngine.SerializeField]
        private Renderer _rendererCategory;
        [UnityEngine.SerializeField]
        private BaseTextLocalizer _textCategory;
        [UnityEngine.SerializeField]
        private TMPro.TMP_Text _textInfo;
        [UnityEngine.SerializeField]
        private TMPro.TMP_Text _textName;
        [UnityEngine.SerializeField]
        private UnityEngine.Transform _transformBadge;
        
        /// <summary>
        /// Static, so every badge instance shares the cache; no entries are removed here.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<int, Material> MaterialByCategory = new ();
        
        private static BadgesConfig BadgesConfig => ConfigModule.GetConfig<BadgesConfig>();
        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>();
        
        /// <summary>
        /// Set in OnEnable from the local camera data, so the late update depends on OnEnable
        /// having run.
        /// </summary>
        private UnityEngine.Transform TransformCamera { get; set; }
        
        void ILateUpdateLooped.ProcessLateUpdate()
        {
            // Read before any change so that SetActive is called only on transitions, not every
            // frame.
            bool isActiveBefore = _gameObjectBadge.activeSelf;

            if (GameSettings.AreBadgesEnabled == false)
            {
                if (isActiveBefore)
                {
                    _gameObjectBadge.SetActive(false);
                }
                
                return;
            }
            
            var deltaPosition = TransformCamera.position - _transformBadge.position;
            // Compares the squared distance with 100, which gives a 10-unit radius without a
            // square root.
            bool canShowBadge = deltaPosition.sqrMagnitude <= 100;

            if (isActiveBefore == true && canShowBadge == false)
            {
                _gameObjectBadge.SetActive(false);
            }
            else if (isActiveBefore == false && canShowBadge)
            {
                // Text and category are refreshed only when the badge appears, so changes made
                // while it stays visible are not shown until it hides and reappears.
                _gameObjectBadge.SetActive(true);
                
                BadgeUtil.Set(_characterEntity.UserId, _textName, _textInfo, false, _loadingHelper);
                UpdateCategory();
            }
        }
        
        private void OnEnable()
        {
            _transformBadge = _gameObjectBadge.transform;
            TransformCamera = CamerasModule.GetCameraData(CameraKind.My)._transform;
            
            PlayerLoopModule.Add(this);
        }
        
        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }

        private void UpdateCategory()
        {
            // The whole category block is hidden when the config has no company categories.
            _gameObjectCategory.gameObject.SetActive(BadgesConfig.HasCompanyCategories);

            if (BadgesConfig.HasCompanyCategories)
            {
                BadgeData badge = UsersModel.GetBadge(_characterEntity.UserId);
                int category = badge.CompanyCategory;
                string categoryId = BadgeUtil.GetCompanyCategoryId(badge);
                
                // Assigns the shared material, so renderers use one cached material per category
                // instead of per-instance copies.
                _rendererCategory.sharedMaterial = GetCategoryMaterial(category);
                _textCategory.ChangeId(categoryId);
            }
        }
        
        private Material GetCategoryMaterial(int category)
        {
            if (!MaterialByCategory.ContainsKey(category))
            {
                // Clones whatever material the renderer holds at that moment, which after an
                // earlier assignment may be a cached category material.
                Material material = Object.Instantiate(_rendererCategory.sharedMaterial);
                var colors = BadgesConfig._categoryColors;
                // The modulo wraps categories past the end of the colour list; for example,
                // category 7 with 5 colours uses colour 2.
                UnityEngine.Color color = colors[category % colors.Count];

                material.color = color;
                MaterialByCategory[category] = material;
            }

            return MaterialByCategory[category];
        }
    }
}
