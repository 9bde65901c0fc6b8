/*
 * Shows and hides the flipchart editing popup through a static Instance set in Awake, and hides
 * the popup at startup. OnFlipchartShown activates the popup first. It fills the popup only once
 * earlier results for the role and activity have been cleared.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Flipchart.Model;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using SelviVio.App.Screens.Common;
using UnityEngine;

namespace SelviVio.Activities.Modules.Flipchart.Components {
    public class FlipchartEditingHudSubview : BaseHudSubview {
        [SerializeField] private FlipchartEditingPopupSubview _popupSubview;
        public static FlipchartEditingHudSubview Instance { get; private set; }
        protected override void Awake() {
            base.Awake();
            Instance = this;
            _popupSubview.gameObject.SetActive(false);
        }

        public void OnFlipchartShown(int activityId, int teamRoleId, int roomId, FlipchartCard[] leftCards, FlipchartCard[] rightCards, string question,
            Sprite[] spritesBackground) {
            _popupSubview.gameObject.SetActive(true);
            // The popup is initialized in the callback, so it gets the needToReset flag and the
            // activity's base settings only after the clearing step reports back.
            FlipchartResultsModel.ClearResultsOfPreviousGame(teamRoleId, activityId, needToReset => {
                _popupSubview.Initialize(activityId, ActivitiesSettingsModel.GetSettings<FlipchartBaseSettingsData>(activityId), teamRoleId,
                    leftCards, rightCards, question, spritesBackground, needToReset);
            });
        }

        public void OnFlipchartHide() {
            _popupSubview.gameObject.SetActive(false);
        }
    }
}
