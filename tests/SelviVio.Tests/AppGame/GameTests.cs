/*
 * Plays chat and admin actions in the one shared game scene and checks what the views end up
 * holding. It uses key presses and command lines such as "click", "type" and "slide", then reads
 * the views' private fields through Find and Get. The constructor hides popup, top and middle
 * subviews and runs a frame, so each test starts from the same HUD. Each test also undoes what it
 * set, because the next test plays in the same scene.
 */
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.App.Screens.Game.Chat.Subviews;
using SelviVio.Core.Constants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    /// <summary>
    /// The game-side jobs, played in the one game scene that the collection's fixture reaches;
    /// each part of this class (GameTests.*.cs) holds the tests of one area.
    /// </summary>
    [Collection(nameof(GameScene))]
    [TestCaseOrderer("SelviVio.Tests.AppGame.GameOrder", "SelviVio.Tests")]
    public partial class GameTests
    {
        private readonly GameScene _scene;

        /// <summary>Each test starts at the HUD, with whatever an earlier one left open closed.</summary>
        public GameTests(GameScene scene)
        {
            _scene = scene;
            // Only views deriving from the popup, top or middle subview bases are deactivated; any
            // other BaseSubview keeps its active state.
            foreach (var view in Object.FindObjectsOfType<BaseSubview>())
                if (view is BasePopupSubview || view is BaseTopSubview || view is BaseMiddleSubview)
                    view.gameObject.SetActive(false);
            // The frame lets the deactivations take effect before the test sends its first input.
            Host.Frame();
        }

        [Fact]
        public void AnEmojiOfTheChatsEmojiPanelGoesIntoTheMessageByItsPlace()
        {
            Press(KeyCode.C);
            Run("click MessagesSubview._buttonMessage");
            // The click is given a frame before anything is typed into the send-message input.
            Host.Frame();
            Run("type SendMessageSubview._inputMessage Hi");
            Run("click SendMessageSubview._buttonEmoji");
            // The button at index 2 inserts the tag `<sprite=1>`, so the tag's number is not the
            // button's list index. The tag is added after the text already typed.
            Run("click SendMessageSubview._buttonsEmoji[2]");
            Assert.Equal("Hi<sprite=1>", ((TMP_InputField)Find<SendMessageSubview>().Get("_inputMessage")).text);
            // A "type" command with no text is run before C is pressed again, so the typed message
            // is not carried into later tests on this scene.
            Run("type SendMessageSubview._inputMessage");
            Press(KeyCode.C);
        }

        [Fact]
        public void CtrlEnterAfterTypingPutsTheNewLineAtTheEnd()
        {
            Press(KeyCode.C);
            Run("click MessagesSubview._buttonMessage");
            Host.Frame();
            Run("type SendMessageSubview._inputMessage Line one");
            // Control is held only while Return is pressed, then released, so later key presses
            // are not read as Ctrl combinations.
            Input.PressKey(KeyCode.LeftControl);
            Press(KeyCode.Return);
            Input.ReleaseKey(KeyCode.LeftControl);
            Assert.Equal("Line one\n", ((TMP_InputField)Find<SendMessageSubview>().Get("_inputMessage")).text);
            Run("type SendMessageSubview._inputMessage");
            Press(KeyCode.C);
        }

        [Fact]
        public void TheChromakeySlidersReachTheDistanceFactorsDefaultOffsetAndScale()
        {
            // The mask has only the super-admin bit set. It gives access to the video-streams
            // subview opened with O.
            GiveRoles(1L << PlayerRoleIds.SuperAdmin);
            Press(KeyCode.O);
            Run("click VideoStreamsSubview._buttonToActivateSubview");
            Run("slide ChromakeySettingsItem#1._sliderOffset -0.76");
            Run("slide ChromakeySettingsItem#1._sliderScale 15");
            var chromakey = Find<ChromakeySettingsItem>();
            // The labels show the slider values to two decimals on a second line: an offset of
            // -0.76 shows as "(-0.76)" and a scale of 15 as "(15.00)".
            Assert.Equal(("Offset\n(-0.76):", "Scale\n(15.00):"), (((Text)chromakey.Get("_textOffset")).text, ((Text)chromakey.Get("_textScale")).text));
            // A mask of 0 takes every role away again for the tests that follow.
            GiveRoles(0);
        }
    }
}
