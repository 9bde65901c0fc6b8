using System.Collections.Generic;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Components.Activators;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Components.Helpers;
using SelviVio.Activities.Components.Items;
using SelviVio.Activities.Entities.Triggered;
using SelviVio.Activities.Modules.Snowballs.Components.Performers;
using SelviVio.Activities.Modules.Snowballs.Components.Providers;
using SelviVio.Activities.Modules.Snowballs.Entities;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using UnityEngine;

namespace SelviVio.Player
{
    public static partial class Scenes
    {
        /// <summary>The snowball fight's id among the activities' names.</summary>
        public const int SnowballsActivityId = 25;

        /// <summary>
        /// The snowball fight: its activity, which runs once the admin wakes it and its settings
        /// have come; while it runs, the thrower, whose hand follows the watcher camera, with its
        /// ball and hit effect, and on the HUD the snowball item (a click or the user action key
        /// throws) and my score.
        /// </summary>
        public static void Snowballs(Transform world, Transform hud)
        {
            GameObject Hidden(string name, Transform parent)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                go.SetActive(false);
                return go;
            }

            var activity = new GameObject(nameof(SnowballsActivity));
            activity.transform.SetParent(world, false);
            activity.AddComponent<SnowballsActivity>()
                .Set("_activityId", SnowballsActivityId).Set("_conditionsToRun", activity.AddComponent<ConditionsContainer>());

            var thrower = new GameObject("SnowballThrower");
            thrower.transform.SetParent(world, false);
            var hand = new GameObject("Hand").AddComponent<CameraPoseFollower>().Set("_cameraKind", CameraKind.Watcher).Set("_copyOnlyPosition", false);
            hand.transform.SetParent(thrower.transform, false);
            var snowball = new GameObject(nameof(Snowball)).transform;
            snowball.SetParent(thrower.transform, false);
            var ball = new Snowball()
                .Set("_transform", snowball).Set("_gameObject", Hidden("Ball", snowball)).Set("_gameObjectHitEffect", Hidden("HitEffect", snowball));
            thrower.AddComponent<SnowballThrowingPerformer>().Set("_activityIdProvider", thrower.AddComponent<SnowballsActivityIdProvider>())
                .Set("_transformHand", hand.transform).Set("_snowball", ball);

            var items = new GameObject("SnowballsHud");
            items.transform.SetParent(hud, false);
            var provider = new GameObject("ActivityId").AddComponent<SnowballsActivityIdProvider>();
            provider.transform.SetParent(items.transform, false);
            var item = new GameObject("Snowball").AddComponent<InventoryItem>().Set("_activityIdProvider", provider).Set("_useUserAction", true);
            item.transform.SetParent(items.transform, false);
            SceneBuilder.Fill(item, 0);
            var score = new GameObject("Score").AddComponent<OwnScoreItem>().Set("_activityIdProvider", provider);
            score.transform.SetParent(items.transform, false);
            SceneBuilder.Fill(score, 0);

            var running = new GameObject("SnowballsRunning");
            running.transform.SetParent(world, false);
            running.AddComponent<ConditionsContainer>();
            running.AddComponent<ActivityStateCondition>().Set("_activityId", SnowballsActivityId);
            running.AddComponent<ActivatorEntity>().Set("_gameObjectsActivator", running.AddComponent<ActionGameObjectsActivator>()
                .Set("_gameObjectsToActivate", new List<GameObject> { thrower, items }));
            thrower.SetActive(false);
            items.SetActive(false);
        }
    }
}
