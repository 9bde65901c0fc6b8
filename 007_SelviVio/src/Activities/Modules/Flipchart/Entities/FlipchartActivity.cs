/*
 * A scene activity with custom view settings. It exposes its question, the left and right card
 * roots and its background sprites to other components. When it starts running, it records the
 * activity's start id in a static map so the id can be read by activity id.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Flipchart.Entities {
    public class FlipchartActivity : ActivityWithSettings<FlipchartCustomViewSettingsData> {
        [SerializeField] private string _question;
        [SerializeField] private Transform _leftCards;
        [SerializeField] private Transform _rightCards;
        [SerializeField] private Sprite[] _spritesBackgrounds;

        /// <summary>
        /// Static, so it is shared by all instances and keeps entries after the activity object is
        /// gone. Each start overwrites the entry for its id.
        /// </summary>
        private static readonly Dictionary<int, long> ActivityStartIdByActivityId = new Dictionary<int, long>();

        protected override List<int> ActivitySessionDataIds { get; } = new List<int> {
            0,
            1,
        };

        public static long GetActivityStartId(int activityId) {
            // Looked up through CollectionsUtil.GetOrDefault, so an id that never started does not
            // throw.
            return CollectionsUtil.GetOrDefault(activityId, ActivityStartIdByActivityId);
        }
        
        public string GetQuestion() {
            return _question;
        }

        public Transform GetLeftCards() {
            return _leftCards;
        }

        public Transform GetRightCards() {
            return _rightCards;
        }

        public Sprite[] GetSpritesBackgrounds() {
            return _spritesBackgrounds;
        }

        protected override void StartActivityRunning() {
            // Stored before the base start runs, so code reached from the base call already sees
            // the new id.
            ActivityStartIdByActivityId[ActivityId] = ActivitiesUtil.GetActivityStartId(ActivityId);
            base.StartActivityRunning();
        }
    }
}
