/*
 * Exercises the in-game HUD through keys and UI clicks. The wardrobe replaces the HUD and sends
 * out the new avatar, the drone camera is gated by a role, and another user's panel offers the
 * voice action their state allows. It also checks the reaction keys, the reaction bar and the
 * tutorial pages. Keys go through Press, named UI controls through Run, and private fields are
 * read via Get. Simulated attendees stand in for remote users whose chat receives what this client
 * sends.
 */
using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using SelviVio.App.Constants;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Components.Common.Features;
using SelviVio.App.Modules.Character.Model;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.App.Screens.Game.Chat;
using SelviVio.App.Screens.Game.Gameplay;
using SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Reactions;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Tutorial;
using SelviVio.App.Screens.Wardrobe.Popups.Wardrobe;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Network.Model.Utils;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void TheAvatarKeyOpensTheWardrobeInPlaceOfTheHudAndTheNewLookGoesToOthers()
        {
            var bo = new OtherAttendee(602);
            // B opens the wardrobe, which hides the gameplay screen.
            Press(KeyCode.B);
            Assert.True(Shown<WardrobePopupSubview>());
            Assert.False(Shown<GameplayScreen>());

            // One step right and then Next choose prefab index 1; Next also closes the wardrobe
            // and brings the HUD back.
            Run("click WardrobePopupSubview._buttonRight");
            Run("click WardrobePopupSubview._buttonNext");
            bo.Chat.Exchange();

            Assert.False(Shown<WardrobePopupSubview>());
            Assert.True(Shown<GameplayScreen>());
            Assert.Equal(1, UsersModel.CurrentAvatar.Data.PrefabIndex);
            Assert.StartsWith("Avatar B", CharacterModule.GetMyLocalCharacter().GetComponentInChildren<AvatarPrefabHolder>().name);
            // The new look goes out two ways: as a chat message the attendee receives, and as a
            // session custom property of the Photon local player, which is deserialized back here.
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
            // Without the drone role, Tab leaves the camera mode unchanged.
            Assert.Equal(mode, CamerasModule.CurrentMode);

            // The drone role, as an admin gives it.
            GiveRoles(1L << 1);
            // The finally block clears the role even when an assertion fails, so the drone role is
            // not left granted.
            try
            {
                Press(KeyCode.Tab);
                Assert.True(CamerasModule.IsDroneMode);
                // Drone mode hides both the gameplay and chat screens; a second Tab returns to the
                // default camera mode and shows both again.
                Assert.False(Shown<GameplayScreen>() || Shown<ChatScreen>());

                Press(KeyCode.Tab);
                Assert.Equal(CamerasModule.DefaultMode, CamerasModule.CurrentMode);
                Assert.True(Shown<GameplayScreen>() && Shown<ChatScreen>());
            }
            finally
            {
                GiveRoles(0);
            }
        }

        [Fact]
        public void AUserToInteractWithGetsAPanelWithTheirBadgeAndTheVoiceActionTheirStateAllows()
        {
            var cy = new OtherAttendee(603);
            cy.Ping("Cy Moss");
            // Dispatching the wish to interact opens the top panel for that user, with their name
            // and an active voice button.
            UsersModel.DispatchWantInteractWith(603);
            var panel = Find<OtherUserTopSubview>();
            Assert.True(panel.gameObject.activeInHierarchy);
            Assert.Equal("Cy Moss", ((TMP_Text)panel.Get("_textName")).text);
            Assert.True(((Button)panel.Get("_buttonVoiceChat")).gameObject.activeSelf);
            // The voice tip's localization id is InviteVoiceChat here; after a ping carrying a
            // second value and a new dispatch it becomes JoinVoiceChat.
            Assert.Equal("InviteVoiceChat", panel.Get("_textVoiceTip").Get("_id"));

            cy.Ping("Cy Moss", "603_1");
            UsersModel.DispatchWantInteractWith(603);
            Assert.Equal("JoinVoiceChat", panel.Get("_textVoiceTip").Get("_id"));

            // The panel closes when the user exits.
            cy.Exit();
            Assert.False(panel.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ReactionKeysShowAFeatureForAWhileOrPlayAReactionAndRTogglesTheBar()
        {
            var hud = Find<ReactionsHudSubview>();
            // R flips the reaction bar's toggle on, and a second press flips it off.
            Press(KeyCode.R);
            Assert.True(((Toggle)hud.Get("_toggleReactions")).isOn);
            Press(KeyCode.R);
            Assert.False(((Toggle)hud.Get("_toggleReactions")).isOn);

            var me = CharacterModule.GetMyLocalCharacter();
            var applause = me.GetComponentsInChildren<ApplauseFeature>(true).Single();
            // Alpha1 shows the applause feature and counts one applause; within 160 frames the
            // feature hides and the count drops back to 0.
            Press(KeyCode.Alpha1);
            Assert.True(applause.gameObject.activeSelf);
            Assert.Equal(1, ApplauseModel.NumApplause);
            Assert.True(Host.FramesUntil(() => !applause.gameObject.activeSelf, 160));
            Assert.Equal(0, ApplauseModel.NumApplause);

            ((List<Button>)hud.Get("_buttonsFeatures"))[1].onClick.Invoke();
            Assert.True(me.GetComponentsInChildren<BaseFeature>(true).Single(f => f._kind == FeatureKind.Heart).gameObject.activeSelf);

            // The second reaction key past the features plays the second reaction state.
            Press(KeyCode.Alpha7);
            var animator = me.GetComponentInChildren<AvatarPrefabHolder>()._data._animator;
            // The animator's state id is CustomStateA + 1.
            Assert.Equal((int)CharacterState.CustomStateA + 1, animator.GetInteger(AnimationParameters.PlayerStateId));
            // The reaction states come before the bots' dances.
            Press(KeyCode.H);
            Assert.True(animator.GetInteger(AnimationParameters.PlayerStateId) < (int)CharacterState.DancingMike);
        }

        [Fact]
        public void TheTutorialKeyShowsItsPagesOneAtATimeAndGoingPastTheLastCloses()
        {
            // T opens the tutorial with exactly one page's content active.
            Press(KeyCode.T);
            var popup = Find<TutorialPopupSubview>();
            Assert.True(popup.gameObject.activeInHierarchy);
            var pages = popup.GetComponentsInChildren<TutorialPageItem>(true).Select(p => (GameObject)p.Get("_gameObjectContent")).ToArray();
            var first = pages.Single(p => p.activeSelf);

            Run("click TutorialPopupSubview._buttonNext");
            // After Next the other page is active, so there are two pages; the small Next button
            // is hidden on the last page and the step text is formatted with 2 and 2.
            Assert.Equal(pages.Single(p => p != first), pages.Single(p => p.activeSelf));
            Assert.False(((Button)popup.Get("_buttonNext")).gameObject.activeSelf);
            Assert.Equal(new object[] { 2, 2 }, (object[])popup.Get("_textStep").Get("_forFormat"));

            // The big Next on the last page closes the popup and leaves every page's content
            // inactive.
            Run("click TutorialPopupSubview._buttonNextBig");
            Assert.False(popup.gameObject.activeInHierarchy);
            Assert.DoesNotContain(pages, p => p.activeSelf);
        }
    }
}
