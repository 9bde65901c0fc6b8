/*
 * Shows one selectable item per SpecialObjectServerEnumAttribute value and keeps the server's list
 * of active special objects in step with them. Items are created once in Awake and pre-selected
 * from the shared ActiveIds. Any change sends the whole current selection.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Modules.World.Model.EnumAttributes;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using PrinoNo.EnumLib.Model;
using Object = UnityEngine.Object;

namespace SelviVio.App.Screens.Game.Admin.Subviews
{
    public class SpecialObjectsSubview : BaseAdminSubview
    {
        [SerializeField]
        private SpecialObjectItem _itemPrefab;
        [SerializeField]
        private Transform _transformContainer;

        private readonly List<SpecialObjectItem> _specialObjectItems = new List<SpecialObjectItem>();

        private static SpecialObjectsData Data =>
            SharedModel.GetOrInitServer<SpecialObjectsData>(ServerSharedDataAttributeType.SpecialObject);
        
        protected override void Awake()
        {
            base.Awake();
            CreateItems();
        }

        private void CreateItems()
        {
            var count = EnumModel.GetEnumCount<SpecialObjectServerEnumAttribute>();

            // Starts at 1, so enum value 0 never gets an item. With a count of 4, items for ids 1,
            // 2 and 3 are created.
            for (int i = 1; i < count; i++)
            {
                SpecialObjectItem item = Object.Instantiate(_itemPrefab, _transformContainer);
                bool isActive = Data.ActiveIds.Contains(i);
                item.Init(i, isActive, ItemChangedHandler);
                item.gameObject.SetActive(true);
                _specialObjectItems.Add(item);
            }
        }

        private void ItemChangedHandler()
        {
            // Replaces ActiveIds with the selected ids in item order. For example, ids 2 and 3
            // selected gives [2, 3], and nothing selected gives an empty array.
            Data.ActiveIds = _specialObjectItems.Where(i => i.IsSelected).Select(i => i.SpecialObjectId).ToArray();
            CommunicationSystem.SendServerShared(Data, SetStateAsSent);
            SetStateAsSending();
        }
    }
}
