/*
 * A HUD part that owns the card editor panels. On enable it indexes them by card data type, hides
 * them all and listens to CardsModel, so a card button's request opens the editor for its type and
 * the chosen user.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Modules.Contacts.Model;
using SelviVio.App.Screens.Common;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Contacts.Subviews {
    public class CardsHudSubview : BaseHudSubview {
        
        //
        // PROTECTED
        // 

        protected override void OnEnable() {
            base.OnEnable();
            // The map is rebuilt on each enable; when editors share a data type, the last one in
            // the list is the one mapped.
            _cardSubviews.ForEach(s => _subviewByCardDataType[s.GetCardDataType()] = s);
            ComponentUtil.SetGameObjectsState(_cardSubviews, false);
            CardsModel.OnWantStartPreparing += WantStartPreparingHandler;
        }

        protected override void OnDisable() {
            base.OnDisable();
            CardsModel.OnWantStartPreparing -= WantStartPreparingHandler;
        }

        //
        // PRIVATE
        // 
        
        private void WantStartPreparingHandler(Type type, int userId) {
            // Throws KeyNotFoundException when no editor handles the requested type.
            _subviewByCardDataType[type].StartWith(userId);
        }
        
        private readonly Dictionary<Type, BaseCardTopSubview> _subviewByCardDataType = new Dictionary<Type, BaseCardTopSubview>();
        
        [SerializeField]
        private List<BaseCardTopSubview> _cardSubviews = new List<BaseCardTopSubview>();
    }
}
