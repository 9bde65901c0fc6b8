using SelviVio.Activities.Modules.Flipchart.Entities;
using SelviVio.Core.Components.Conditions;
using SelviVio.Core.Modules.Navigation.Components;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Flipchart.Components {
    public class FlipchartEditingActivator : MonoBehaviour {
        [SerializeField] private PlayerRoleCondition _playerRoleCondition;
        [SerializeField] private RoomCondition _roomCondition;

        /// <summary>
        /// The board is shown a frame later: the connecting screen tracks the start room before it
        /// shows the gameplay screen, under which the HUD singleton wakes.
        /// </summary>
        private void OnEnable() {
            this.CallNextFrame(Show);
        }

        private void Show() {
            var activity = GetComponentInParent<FlipchartActivity>();
            // Expects a FlipchartActivity on this object or a parent. Cards are collected from the
            // children of the left and right roots.
            FlipchartEditingHudSubview.Instance.OnFlipchartShown(activity.ActivityId, _playerRoleCondition.RequestedPlayerRoleId, _roomCondition.RoomId,
                activity.GetLeftCards().GetComponentsInChildren<FlipchartCard>(),
                activity.GetRightCards().GetComponentsInChildren<FlipchartCard>(),
                activity.GetQuestion(), activity.GetSpritesBackgrounds());
        }

        /// <summary>
        /// Hides the popup whatever it is showing, with no check for which activity opened it.
        /// </summary>
        private void OnDisable() {
            FlipchartEditingHudSubview.Instance.OnFlipchartHide();
        }
    }
}
