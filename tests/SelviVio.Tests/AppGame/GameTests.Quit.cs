/*
 * Checks leaving the game. Escape opens a dialog with windowed, exit and cancel choices, and
 * Alt+Return switches fullscreen. The quit button follows a fixed order: a goodbye message,
 * leaving the Photon room, disconnecting, closing chat and finally requesting quit. DialogItems
 * and Choose locate the dialog's items and press one by its position.
 */
using SelviVio.Player;
using System.Linq;
using ChatServer;
using Photon.Pun;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using SelviVio.App.Screens.Common.Popups.Dialog;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication.Model.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void EscapeOffersWindowedOrExitAndTheShortcutSwitchesFullscreen()
        {
            Assert.True(ResolutionsModule.IsFullscreen);
            Press(KeyCode.Escape);
            Assert.True(Shown<DialogPopupSubview>());
            Assert.Equal(new[] { "cmn.ToWindowed", "cmn.Exit", "Cancel" }, DialogItems().Select(i => (string)i.Get("_textButton").Get("_id")));
            // Position 2 is Cancel, which closes the dialog and keeps fullscreen.
            Choose(2);
            Assert.False(Shown<DialogPopupSubview>());
            Assert.True(ResolutionsModule.IsFullscreen);

            // Right Alt is held through two Return presses; the first goes windowed, and the
            // second returns to fullscreen, which shows after one more frame.
            Input.PressKey(KeyCode.RightAlt);
            Press(KeyCode.Return);
            Assert.False(Screen.fullScreen);
            Press(KeyCode.Return);
            Input.ReleaseKey(KeyCode.RightAlt);
            Host.Frame();
            Assert.True(Screen.fullScreen);
        }

        [Fact]
        public void QuittingSaysGoodbyeLeavesTheRoomThenDisconnectsAndQuits()
        {
            var bo = new OtherAttendee(609);
            Run("click QuitHudSubview._buttonQuit");
            Run("click ConfirmPopupSubview._buttonYes");
            // Confirming sends ExitGameData from the local user, shows the loading popup and
            // leaves the room at once.
            bo.Chat.Exchange();
            Assert.Equal(Me, bo.Chat.Last<ExitGameData>().SenderUserId);
            Assert.True(Shown<LoadingPopupSubview>());
            Assert.False(PhotonNetwork.InRoom);

            // The client stays connected for 90 frames and disconnects within 20 more; chat is off
            // by then, and quit is requested only within the following 40 frames.
            Host.Frames(90);
            Assert.True(PhotonNetwork.IsConnected);
            Assert.True(Host.FramesUntil(() => !PhotonNetwork.IsConnected, 20));
            Assert.False(ChatService.CanChat);
            Assert.False(Host.QuitRequested);
            Assert.True(Host.FramesUntil(() => Host.QuitRequested, 40));
        }

        /// <summary>
        /// Sorting by the private _index puts items in the dialog's button order, since
        /// FindObjectsOfType does not promise any order.
        /// </summary>
        private static DialogItem[] DialogItems() =>
            Object.FindObjectsOfType<DialogItem>().OrderBy(i => (int)i.Get("_index")).ToArray();

        private static void Choose(int index) => ((Button)DialogItems()[index].Get("_button")).onClick.Invoke();
    }
}
