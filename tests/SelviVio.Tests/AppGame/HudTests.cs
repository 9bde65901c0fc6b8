using Photon.Pun;
using SelviVio.App.Modules.Character;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Eye;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Network.Model.Utils;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using UnityEngine;
using Xunit;
using static SelviVio.Player.Commands;
using Object = UnityEngine.Object;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.AppGame
{
    [Collection(nameof(GameScene))]
    public class HudTests
    {
        [Fact]
        public void TheAvatarKeyOpensTheWardrobeInPlaceOfTheHudAndTheNewLookGoesToOthers()
        {
            var bo = new OtherAttendee(602);
            Press(KeyCode.B);
            Assert.True(Shown<WardrobePopupSubview>());
            Assert.False(Shown<GameplayScreen>());

            Run("click WardrobePopupSubview._buttonRight");
            Run("click WardrobePopupSubview._buttonNext");
            bo.Chat.Exchange();

            Assert.False(Shown<WardrobePopupSubview>());
            Assert.True(Shown<GameplayScreen>());
            Assert.Equal(1, UsersModel.CurrentAvatar.Data.PrefabIndex);
            Assert.StartsWith("Avatar B", CharacterModule.GetMyLocalCharacter().GetComponentInChildren<AvatarPrefabHolder>().name);
            var sent = bo.Chat.Last<AvatarUserData>();
            Assert.Equal((Me, 1), (sent.UserId, sent.Data.PrefabIndex));
            var stored = SerializedData.Deserialize(PhotonNetwork.LocalPlayer.CustomProperties[PropertiesUtil.GetSessionPropertyName(3)]);
            Assert.Equal(1, ((AvatarUserData)stored).Data.PrefabIndex);
        }

        [Fact]
        public void TabSwitchesToTheDroneInPlaceOfTheHudOnlyForTheDroneRole()
        {
            var mode = CamerasModule.CurrentMode;
            Press(KeyCode.Tab);
            Assert.Equal(mode, CamerasModule.CurrentMode);

            UsersModel.CurrentPlayerRole.Mask = 1L << 1;
            try
            {
                Press(KeyCode.Tab);
                Assert.True(CamerasModule.IsDroneMode);
                Assert.False(Shown<GameplayScreen>() || Shown<ChatScreen>());

                Press(KeyCode.Tab);
                Assert.Equal(CamerasModule.DefaultMode, CamerasModule.CurrentMode);
                Assert.True(Shown<GameplayScreen>() && Shown<ChatScreen>());
            }
            finally
            {
                UsersModel.CurrentPlayerRole.Mask = 0;
            }
        }

        [Fact]
        public void TheEyeViewShowsItsPanelAndEscapeReturnsToTheDefaultView()
        {
            // As an eye in the world does when its trigger fires.
            var eye = new GameObject("Eye");
            CamerasModule.ChangeExtraAnchor(eye.transform, new Vector2(5, 2));
            CamerasModule.ChangeCurrentMode(CameraMode.Eye);
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);
            Host.Frame();
            Assert.True(Shown<EyeMiddleSubview>());

            Press(KeyCode.Escape);
            Assert.False(Shown<EyeMiddleSubview>());
            Assert.Equal(CamerasModule.DefaultMode, CamerasModule.CurrentMode);
            Assert.True(InputModule.CanSpinCharacter);
            Object.Destroy(eye);
        }
    }
}
