/*
 * On enable, shows a full loading popup for 12 seconds and starts the communication connection.
 * After that same wait, GoNext picks a random pose for the configured location and hides the
 * loading popup. It then tracks that position once, sets the pose as the gameplay start pose,
 * shows the game screens and turns on occlusion culling.
 */
using SelviVio.App.Apps;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.App.Systems.Gameplay;
using SelviVio.Core.Systems.Communication;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Modules.Navigation.Model.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.EnumLib.Model.Interfaces;
using PrinoNo.RenderingLib.Modules.Culling;

namespace SelviVio.App.Screens.Game.Connecting
{
    public class ConnectingScreen : BaseGameScreen, IWithEnumAttributes
    {
        // -------------- Constants --------------
        private const float ConnectingTime = 12.0f;

        // -------------- Fields --------------
        [LocationEnum]
        [SerializeField] private int _locationId = 1;

        // ---------------------------- Unity lifecycle ----------------------------
        protected void OnEnable()
        {
            Loading.Show("cmn.Connecting...", ConnectingTime, LoadingPopupSubview.Mode.Full);

            CommunicationSystem.Connect();
            // Moving on is timed, not tied to the connection; the delay equals the popup duration
            // so both end together.
            CoroutinesUtil.CallAfter(ConnectingTime, this, GoNext);
        }

        private void GoNext()
        {
            var pose = NavigationModule.GetRandomPose(_locationId);
            Loading.Hide();
            
            NavigationModule.TrackPositionOnce(pose.position);
            GameplaySystem.SetStartPose(pose);
            GameApp.ShowGameScreens();

            CullingModule.ActivateOcclusion();
        }
    }
}
