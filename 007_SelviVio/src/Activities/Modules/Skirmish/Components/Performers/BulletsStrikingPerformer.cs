/*
 * Turns each use of inventory item 0 in this activity into a strike. The shot starts at the rifle
 * sight, and its velocity is the sight's forward times Settings.Speed. The server time and the
 * flight settings are copied in, so every client computes the same trajectory. The data goes out
 * through BulletsModel.DispatchWantStrike, which the spawner and the activity both listen to.
 */
using SelviVio.Activities.Components;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Model.Users;
using UnityEngine;

namespace SelviVio.Activities.Modules.Skirmish.Components.Performers {

    public class BulletsStrikingPerformer : BaseActivityComponent<PaintballSettingsData> {
        [SerializeField] private Transform _transformRifleSight;

        private void OnEnable() {
            InventoryModel.OnInventoryItemApplied += InventoryItemAppliedHandler;
        }

        private void OnDisable() {
            InventoryModel.OnInventoryItemApplied -= InventoryItemAppliedHandler;
        }
        
        private void InventoryItemAppliedHandler(int activityId, int itemId) {
            if (activityId == ActivityId && itemId == 0) {
                BulletsModel.DispatchWantStrike(CreateStrikeData());
            }
        }

        /// <summary>
        /// With forward (0,0,1) and Speed 50, StartSpeed is (0,0,50).
        /// </summary>
        private BulletStrikeVolatileData CreateStrikeData() {
            return new BulletStrikeVolatileData {
                SenderUserId = UsersModel.CurrentUserId,
                ActivityId = ActivityId,
                StartPosition = _transformRifleSight.position,
                StartSpeed = _transformRifleSight.forward * Settings.Speed,
                StartServerTime = ServerService.GetServerTime(),
                MaxFlyDuration = Settings.MaxFlyDuration,
                FallDelay = Settings.FallDelay,
                FallMultiplier = Settings.FallMultiplier,
            };
        }
    }

}
