/*
 * Lets an admin put users under sanctions, or lift them, by clicking their rows. Each click
 * rebuilds the shared SanctionsData id list and sends it to the server. The sanctions list button
 * shows every listed id as a row. Rows show their state from SharedModel.IsUnderSanctions and are
 * all refreshed whenever a SanctionsData event arrives.
 */
using System;
using System.Linq;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using UnityEngine.Events;

namespace SelviVio.App.Screens.Game.Admin.Subviews
{
    public class SanctionsSubview : BaseUsersSubview<SanctionsUserItem>
    {
        [SerializeField]
        private UnityEngine.UI.Button _buttonSanctionList;
    
        /// <summary>
        /// Fetched through GetOrInitServer on every access rather than held in a field.
        /// </summary>
        private static SanctionsData Sanctions => SharedModel.GetOrInitServer<SanctionsData>(ServerSharedDataAttributeType.Sanctions);
        
        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }
        
        protected override void AddItem(int userId)
        {
            base.AddItem(userId);
            UpdateItemState(LastItem);
        }
        
        protected override void HandleItemClicked(int userId)
        {
            bool addSanction = SharedModel.IsNotUnderSanctions(userId);
        
            // Toggles membership. With UserIds [3, 7], clicking a user 5 not under sanctions gives
            // [3, 7, 5], and clicking 7 otherwise gives [3]. Distinct prevents a second entry if
            // the id is already present.
            Sanctions.UserIds = addSanction
                ? Sanctions.UserIds.Append(userId).Distinct().ToArray() 
                : Sanctions.UserIds.Where(id => id != userId).ToArray();

            SetStateAsSending();
            CommunicationSystem.SendServerShared(Sanctions, SetStateAsSent);
        }

        private void AddHandlers()
        {
            _buttonSanctionList.onClick.AddListener(SanctionListHandler);
            SharedModel.DataEvents.AddHandler<SanctionsData>(SanctionsHandler);
        }

        private void RemoveHandlers()
        {
            _buttonSanctionList.onClick.RemoveListener(SanctionListHandler);
            SharedModel.DataEvents.RemoveHandler<SanctionsData>(SanctionsHandler);
        }

        private void SanctionListHandler()
        {
            _searchPerformer.ResetSearch();
            DeactivateItems();
            // Each id goes through the AddItem override, so rows get their sanction state as they
            // are added.
            Array.ForEach(Sanctions.UserIds, AddItem);
        }
        
        private void SanctionsHandler(SanctionsData data) => Items.ForEach(UpdateItemState);

        private static void UpdateItemState(SanctionsUserItem item)
        {
            item.UpdateState(SharedModel.IsUnderSanctions(item.UserId));
        }
    }
}
