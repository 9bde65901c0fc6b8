/*
 * Renders one card. SetData fills the sender's badge name and info, copies the card's strings into
 * the serialized text fields by position and, when the prefab has category widgets, shows the
 * sender's company category in a color from BadgesConfig. FitInParentByScale then scales the card
 * evenly to fit its parent rect. The record texture size tells the photo capture how large an
 * image to make.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.App.Constants;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Configs;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.App.Modules.Config;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Contacts.Components.Items {
    public class CardItem : MonoBehaviour {

        //
        // PRIVATE
        //

        private static BadgesConfig BadgesConfig => ConfigModule.GetConfig<BadgesConfig>();
        
        [SerializeField]
        private List<TMP_Text> _texts = new List<TMP_Text>();
        
        [SerializeField]
        private Graphic _graphicCategory;
        [SerializeField]
        private BaseLoadingHelper _loadingHelper;
        [SerializeField]
        private Vector2Int _recordTextureSize;
        [SerializeField]
        private TMP_Text _textName;
        [SerializeField]
        private TMP_Text _textInfo;
        [SerializeField]
        private BaseTextLocalizer _textCategory;

        /// <summary>
        /// Size of the texture used when this card is captured as a photo; it is set per prefab in
        /// the inspector.
        /// </summary>
        public Vector2Int GetTextureSizeForRecord() {
            return _recordTextureSize;
        }
 
        //
        // PUBLIC
        // 
        
        public void SetData(BaseCardData data) {
            int senderUserId = data.SenderUserId;
            
            BadgeData badge = UsersModel.GetBadge(senderUserId);
            BadgeUtil.Set(senderUserId, _textName, _textInfo, false, _loadingHelper);
            SetTexts(data.StringArray);
            SetCategoryIfNeed(badge); 
        }

        public void FitInParentByScale() {
            RectTransform rectTransform = (RectTransform) transform;
            RectTransform rectTransformParent = (RectTransform) rectTransform.parent;

            Rect rect = rectTransform.rect;
            Rect rectParent = rectTransformParent.rect;
            
            float widthScale = rectParent.width / rect.width;
            float heightScale = rectParent.height / rect.height;
            // This gives an even scale that fits the whole card inside the parent and keeps its
            // aspect ratio. For example, a 400×300 parent and a 200×200 card give 2 and 1.5, so
            // the scale is 1.5.
            float scale = Mathf.Min(widthScale, heightScale);
            
            rectTransform.localScale = scale * Vector3.one;
        }

        //
        // PRIVATE
        // 

        private void SetTexts(IReadOnlyList<string> values) {
            // Fills only as many fields as both lists have. Extra fields keep their previous text,
            // and extra strings are dropped.
            int count = Mathf.Min(_texts.Count, values.Count);

            for (int i = 0; i < count; i++) {
                _texts[i].text = values[i];
            }
        }

        private void SetCategoryIfNeed(BadgeData badge) {
            // Category display is optional per prefab and is skipped when either widget is
            // unassigned.
            if (_graphicCategory != null && _textCategory != null) {
                SetCategory(badge);
            }
        }

        private void SetCategory(BadgeData badge) {
            string categoryId = BadgeUtil.GetCompanyCategoryId(badge);
  
            // A badge without a category id hides the category graphic.
            if (string.IsNullOrEmpty(categoryId)) {
                _graphicCategory.gameObject.SetActive(false);
                return;
            }
  
            var categoryColors = BadgesConfig._categoryColors;
            
            // Colors cycle through the configured list; for example, 5 colors and category 7 give
            // index 2.
            Color categoryColor = categoryColors[badge.CompanyCategory % categoryColors.Count];
            _textCategory.ChangeId(categoryId);
            _graphicCategory.color = categoryColor;
            _graphicCategory.gameObject.SetActive(true);
        }
    }
}
