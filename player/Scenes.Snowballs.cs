using SelviVio.Activities.Components.Items;
using SelviVio.Activities.Modules.Snowballs.Components;
using SelviVio.Activities.Modules.Snowballs.Components.Performers;
using SelviVio.Activities.Modules.Snowballs.Components.Providers;
using SelviVio.Activities.Modules.Snowballs.Entities;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using UnityEngine;

namespace SelviVio.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The snowball fight in the garden: while it runs, the thrower, whose hand is at the main
        /// camera, with its ball and hit effect, on the HUD the snowball item (a click or the user
        /// action key throws) and my score, and the fight's scoreboard.
        /// </summary>
        public static SnowballsActivity Snowballs(Transform world, Transform hud, Transform camera)
        {
            GameObject Hidden(string name, Transform parent)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                go.SetActive(false);
                return go;
            }

            var activity = Activity<SnowballsActivity>(world, SnowballsId, a => a.Set("_prefabSettings", SettingsPrefab<SnowballsSettingsItem>()));
            var hand = new GameObject("SnowballHand").transform;
            hand.SetParent(camera, false);
            var ball = new GameObject(nameof(Snowball)).transform;
            ball.SetParent(activity.transform, false);
            var snowball = new Snowball().Set("_transform", ball).Set("_gameObject", Hidden("Ball", ball)).Set("_gameObjectHitEffect", Hidden("HitEffect", ball));
            var thrower = Part<SnowballThrowingPerformer, SnowballsActivityIdProvider>(activity.transform, t => t.Set("_transformHand", hand).Set("_snowball", snowball));
            var item = Part<InventoryItem, SnowballsActivityIdProvider>(hud, i => i.Set("_useUserAction", true));
            var score = Part<OwnScoreItem, SnowballsActivityIdProvider>(hud);
            ShownWhile(activity.transform, new[] { thrower.gameObject, item.gameObject, score.gameObject }, Running(SnowballsId));
            Scoreboard<SnowballsActivityIdProvider>(activity.transform, Running(SnowballsId));
            return activity;
        }
    }
}
