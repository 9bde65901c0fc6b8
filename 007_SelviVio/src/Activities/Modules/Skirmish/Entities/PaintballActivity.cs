/*
 * Runs the paintball activity. While it runs, input is switched to gamer mode, inventory item 0
 * (the item the performers listen for) is initialized, and BulletsModel requests are forwarded to
 * chat as hidden public data. Hits on other players also add a visual score. Hits received over
 * chat that target the current user increment a per-run hit counter in that user's universal
 * session.
 */
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Inventory;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Activities.Modules.Skirmish.Entities {

    public class PaintballActivity : ActivityWithScoreboard<PaintballSettingsData> {
        protected override void StartActivityRunning() {
            base.StartActivityRunning();

            InputModule.ChangeIsGamerMode(true);
            InventoryModel.InitInventoryItem(ActivityId, 0, new InventoryItemParamsData());
            AddHandlers();
        }

        protected override void FinishActivityRunning() {
            base.FinishActivityRunning();

            InputModule.ChangeIsGamerMode(false);
            RemoveHandlers();
        }

        private void AddHandlers() {
            // Method-group delegates compare equal, so the matching -= calls in RemoveHandlers
            // detach these.
            BulletsModel.OnWantStrike += ChatService.SendHiddenPublic;
            BulletsModel.OnWantSplashOtherPlayer += WantSplashOtherPlayerHandler;
            BulletsModel.OnWantSplashObstacle += ChatService.SendHiddenPublic;
            ChatService.DataEvents.AddHandler<BulletOtherPlayerVolatileData>(BulletOtherPlayerHandler);
        }

        private void RemoveHandlers() {
            BulletsModel.OnWantStrike -= ChatService.SendHiddenPublic;
            BulletsModel.OnWantSplashOtherPlayer -= WantSplashOtherPlayerHandler;
            BulletsModel.OnWantSplashObstacle -= ChatService.SendHiddenPublic;
            ChatService.DataEvents.RemoveHandler<BulletOtherPlayerVolatileData>(BulletOtherPlayerHandler);
        }

        private void WantSplashOtherPlayerHandler(BulletOtherPlayerVolatileData data) {
            ChatService.SendHiddenPublic(data);
            // This score is added on the shooter's client, since only bullets fired by the current
            // user dispatch this event.
            ScoreboardModel.AddVisualScore(ActivityId, 1, 0);
        }

        private void BulletOtherPlayerHandler(BulletOtherPlayerVolatileData data) {
            if (data.OtherId == UsersModel.CurrentUserId) {
                UpdateUniversalSession();
            }
        }

        private void UpdateUniversalSession() {
            UniversalSessionUserData data = UsersModel.CurrentUniversalSession;
            long activityStartId = ActivitiesUtil.GetActivityStartId(ActivityId);

            // Long marks which run the counter belongs to. A value from a previous run resets Int,
            // so the first hit of a new run yields 1 and the next yields 2.
            if (data.Data.Long != activityStartId) {
                data.Data.Long = activityStartId;
                data.Data.Int = 0;
            }
            data.Data.Int++;

            // PaintingPerformer reads Long and Int from this session to choose the paint level.
            CommunicationSystem.SendSessionUser(data, ActivityId);
        }

    }

}
