using System;
using SelviVio.Activities.Modules.Skirmish.Model.Data;

namespace SelviVio.Activities.Modules.Skirmish.Model {

    /// <summary>
    /// Local requests of the paintball round: a shot, a hit on another player and a hit on an
    /// obstacle. The activity sends them to the room and the spawning performer shows them.
    /// </summary>
    public static class BulletsModel {
        public static event Action<BulletStrikeVolatileData> OnWantStrike = data => { };
        public static event Action<BulletOtherPlayerVolatileData> OnWantSplashOtherPlayer = data => { };
        public static event Action<BulletObstacleVolatileData> OnWantSplashObstacle = data => { };

        public static void DispatchWantStrike(BulletStrikeVolatileData data) {
            OnWantStrike(data);
        }

        public static void DispatchWantSplashOtherPlayer(BulletOtherPlayerVolatileData data) {
            OnWantSplashOtherPlayer(data);
        }

        public static void DispatchWantSplashObstacle(BulletObstacleVolatileData data) {
            OnWantSplashObstacle(data);
        }
    }

}
