/*
 * A player button that starts composing a card of data type T for the player it stands for. A
 * click closes the enclosing other-user panel, if there is one, and then broadcasts the request
 * through CardsModel, where the cards HUD opens the matching editor.
 */
using SelviVio.Activities.Modules.Contacts.Model;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.Core.Components.Items;
using UnityEngine;

namespace SelviVio.Activities.Modules.Contacts.Components.Items {
    public abstract class BaseCardButtonItem<T> : BasePlayerButtonItem where T : BaseCardData, new() {
        protected override void HandleClick() {
            HideOtherUserTopSubview();
            CardsModel.DispatchWantStartPreparing<T>(GetUserId());
        }

        private void HideOtherUserTopSubview() {
            OtherUserTopSubview otherUserTopSubview = GetComponentInParent<OtherUserTopSubview>();

            if (otherUserTopSubview != null) {
                otherUserTopSubview.gameObject.SetActive(false);
            }
        }
    }
}
