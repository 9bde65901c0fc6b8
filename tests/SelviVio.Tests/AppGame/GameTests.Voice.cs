/*
 * Tests of voice chat run against a simulated game host. Each OtherAttendee stands for a remote
 * user, and its chat traffic is delivered only when Exchange, AnswerVoice or KeepUp is called. Run
 * and Press drive the UI and the keys. Host.Frame and Host.FramesUntil advance frames, and
 * FramesUntil polls a condition up to a frame limit. The tests drive proposals, invites and
 * requests to join, read the VoiceChatEventData each remote user last received, and watch
 * VoiceService and the voice HUD list. Most tests end by having their remote users leave.
 */
using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using Photon.Voice.Unity;
using SelviVio.App.Screens.Common.Popups.Confirm;
using SelviVio.App.Screens.Game.Gameplay.Subviews.GameSettings;
using SelviVio.App.Screens.Game.Gameplay.Subviews.VoiceHud;
using SelviVio.App.Screens.Game.Popups.Voice.Decide;
using SelviVio.App.Screens.Game.Popups.Voice.Waiting;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Core.Systems.Communication.Model.Enumerations;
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
        public void AVoiceProposalOpensAChatOnItsAnswerThatOthersJoinByInviteOrByAsking()
        {
            var eve = new OtherAttendee(606);
            eve.Ping("Eve Stone");
            // Makes user 606 the target of the other-user panel, so the voice-chat button clicked
            // next addresses her.
            UsersModel.DispatchWantInteractWith(606);
            Run("click OtherUserTopSubview._buttonVoiceChat");
            // The microphone is granted, answering on the next frame; no offer of its settings.
            Host.Frame();
            Assert.False(Shown<ConfirmPopupSubview>());
            // The proposal sits undelivered until Exchange, so Last would not see Propose without
            // this call.
            eve.Chat.Exchange();
            Assert.Equal(VoiceChatEventKind.Propose, eve.Chat.Last<VoiceChatEventData>().EventKind);
            Assert.True(Shown<ProposeSentPopupSubview>());

            eve.AnswerVoice(true);
            Assert.False(Shown<ProposeSentPopupSubview>());
            // The room opens only after her acceptance is processed, and it gets at most 10 frames
            // to do so.
            Assert.True(Host.FramesUntil(() => VoiceService.IsInVoiceChat, 10));
            var room = VoiceService.CurrentRoomName;
            // Rooms are named after the id of the user who opens them plus an underscore, as the
            // later 615_ and 610_ checks also show.
            Assert.StartsWith(Me + "_", room);
            Assert.Equal(room, UsersModel.CurrentVoiceChatData.VoiceChatName);
            eve.Chat.Exchange();
            var command = eve.Chat.Last<VoiceChatEventData>();
            Assert.Equal((VoiceChatEventKind.JoinRoomCommand, room), (command.EventKind, command.RoomName));
            // Her game joins it, and her voice comes in: the HUD lists her, and the chat stays.
            eve.KeepUp();
            // The HUD lists me first and then each member in the order they joined.
            Assert.True(Host.FramesUntil(() => Listed().SequenceEqual(new[] { Me, 606 }), 5));

            // While I am in it, I invite one who is told to join once they accept...
            var gus = new OtherAttendee(607);
            gus.Ping("Gus Hall");
            UsersModel.DispatchWantInteractWith(607);
            Run("click OtherUserTopSubview._buttonVoiceChat");
            Host.Frame();
            gus.Chat.Exchange();
            Assert.Equal(VoiceChatEventKind.Invite, gus.Chat.Last<VoiceChatEventData>().EventKind);
            Assert.True(Shown<InviteSentPopupSubview>());
            gus.AnswerVoice(true);
            Assert.False(Shown<InviteSentPopupSubview>());
            command = gus.Chat.Last<VoiceChatEventData>();
            Assert.Equal((VoiceChatEventKind.JoinRoomCommand, room), (command.EventKind, command.RoomName));
            gus.KeepUp();

            // ...and another asks to come in and is given the room.
            var kim = new OtherAttendee(613);
            kim.Ping("Kim Lo");
            // An unsolicited RequestInvite raises a popup that shows the sender's pinged name.
            kim.Voice(Me, VoiceChatEventKind.RequestInvite);
            Assert.Equal("Kim Lo", ((TMP_Text)Find<InviteRequestedPopupSubview>().Get("_textName")).text);
            Press(KeyCode.Y);
            kim.Chat.Exchange();
            var answer = kim.Chat.Last<VoiceChatEventData>();
            // Accepting gives her the current room's name in the RequestInviteAccepted reply.
            Assert.Equal((VoiceChatEventKind.RequestInviteAccepted, room), (answer.EventKind, answer.RoomName));
            kim.KeepUp();
            // All three members follow me in the list, in the order they joined.
            Assert.True(Host.FramesUntil(() => Listed().SequenceEqual(new[] { Me, 606, 607, 613 }), 5));
            Assert.True(VoiceService.IsInVoiceChat);

            // Once all have gone, the empty chat is left after four seconds.
            eve.Exit();
            gus.Exit();
            kim.Exit();
            Assert.Equal(new[] { Me }, Listed());
            // An empty VoiceChatName marks that no chat is current, and VoiceService must also
            // have left the room.
            Assert.True(Host.FramesUntil(() => UsersModel.CurrentVoiceChatData.VoiceChatName == string.Empty, 130));
            Assert.False(VoiceService.IsInVoiceChat);
        }

        /// <summary>
        /// One proposal is put to me three times: N rejects it, Y accepts it, and the third gets no
        /// key at all.
        /// </summary>
        [Fact]
        public void AProposalToMeIsAnsweredWithYOrNOrLeftToTimeOut()
        {
            var fay = new OtherAttendee(608);
            fay.Ping("Fay Wu");
            // The popup is looked up once, so the same instance's active state is checked in all
            // three rounds.
            var popup = Find<VoiceProposedPopupSubview>();

            fay.Voice(Me, VoiceChatEventKind.Propose);
            Assert.True(popup.gameObject.activeInHierarchy);
            Press(KeyCode.N);
            fay.Chat.Exchange();
            // N sends ProposeRejected and closes the popup.
            Assert.Equal(VoiceChatEventKind.ProposeRejected, fay.Chat.Last<VoiceChatEventData>().EventKind);
            Assert.False(popup.gameObject.activeInHierarchy);

            fay.Voice(Me, VoiceChatEventKind.Propose);
            Press(KeyCode.Y);
            fay.Chat.Exchange();
            Assert.Equal(VoiceChatEventKind.ProposeAccepted, fay.Chat.Last<VoiceChatEventData>().EventKind);

            var answers = fay.Chat.Received.Count(r => r.data is VoiceChatEventData answer && answer.SenderUserId == Me);
            fay.Voice(Me, VoiceChatEventKind.Propose);
            // The unanswered popup must close by itself within 320 frames.
            Assert.True(Host.FramesUntil(() => !popup.gameObject.activeInHierarchy, 320));
            fay.Chat.Exchange();
            // An unchanged count shows that a timeout sends no reply.
            Assert.Equal(answers, fay.Chat.Received.Count(r => r.data is VoiceChatEventData answer && answer.SenderUserId == Me));
        }

        /// <summary>
        /// Two remote users first form their own chat. My voice-chat button toward one of them then
        /// goes out as a request to join, which he refuses once and then grants.
        /// </summary>
        [Fact]
        public void MyRequestToJoinAnothersChatIsRefusedOrAnsweredWithItsRoom()
        {
            // Ida proposes to Jay, and his acceptance opens her chat, which he joins.
            var ida = new OtherAttendee(615);
            ida.Ping("Ida Park");
            var jay = new OtherAttendee(616);
            jay.Ping("Jay Cole");
            // The proposal is addressed to 616, not to me, so the chat that opens belongs to the
            // remote pair.
            ida.Voice(616, VoiceChatEventKind.Propose);
            jay.Chat.Exchange();
            jay.AnswerVoice(true);
            ida.KeepUp();
            jay.KeepUp();

            UsersModel.DispatchWantInteractWith(616);
            Run("click OtherUserTopSubview._buttonVoiceChat");
            jay.Chat.Exchange();
            // After a refusal, the popup that waits on my request closes.
            jay.AnswerVoice(false);
            Assert.False(Shown<RequestInviteSentPopupSubview>());
            UsersModel.DispatchWantInteractWith(616);
            Run("click OtherUserTopSubview._buttonVoiceChat");
            jay.Chat.Exchange();
            jay.AnswerVoice(true);
            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName?.StartsWith("615_") == true, 10));

            // Leaving by the HUD needs the confirm popup's Yes as a second step.
            Run("click VoiceHudSubview._buttonExit");
            Run("click ConfirmPopupSubview._buttonYes");
            ida.Exit();
            jay.Exit();
        }

        /// <summary>
        /// Sets an environment variable for the native microphone library, accepts a proposal, and
        /// checks that a ProposeRejected reply is sent and a confirm popup offers the settings.
        /// </summary>
        [Fact]
        public void WithTheMicrophoneDeniedAnAcceptedProposalIsRejectedAndTheSettingsAreOffered()
        {
            var gil = new OtherAttendee(613);
            gil.Ping("Gil Ames");
            var opened = new List<string>();
            // Keeps a reference to the delegate so the same instance can be unsubscribed
            // afterwards.
            System.Action<string> handler = opened.Add;
            Host.UrlOpened += handler;
            // The run's environment, which the native library reads.
            setenv("MACMIC_STATUS", "2", 1);
            // The finally removes the variable even if sending or pressing throws, so later tests
            // do not inherit it.
            try
            {
                // Sends a raw Propose event instead of using Voice.
                gil.Send(Me, new VoiceChatEventData { EventKind = VoiceChatEventKind.Propose });
                Press(KeyCode.Y);
            }
            finally
            {
                unsetenv("MACMIC_STATUS");
            }
            gil.Chat.Exchange();
            // Y was pressed, yet the reply is ProposeRejected.
            Assert.Equal(VoiceChatEventKind.ProposeRejected, gil.Chat.Last<VoiceChatEventData>().EventKind);
            // Yes on the confirm popup opens the microphone settings link, which the handler
            // records.
            Run("click ConfirmPopupSubview._buttonYes");
            // Unsubscribed before the assertion, so a failing assert cannot leave the handler
            // attached.
            Host.UrlOpened -= handler;
            Assert.Equal(new[] { "x-apple.systempreferences:com.apple.preference.security?Privacy_Microphone" }, opened);
            // This user leaves by publishing ExitGameData directly instead of calling Exit.
            gil.Publish(new ExitGameData());
        }

        /// <summary>
        /// Calls libc's setenv so the variable lands in the process environment that native code
        /// reads through getenv; an overwrite of 1 replaces any value already set.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Removes the variable from that same native environment.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int unsetenv(string name);

        /// <summary>The users whom the voice HUD lists, in its order.</summary>
        private static IEnumerable<int> Listed() => Find<VoiceHudSubview>().GetComponentsInChildren<VoiceUserItem>().Select(i => (int)i.Get("_userId")).ToList();

        [Fact]
        public void InAVoiceChatTheHudListsUsAndItsKeysMuteTalkAndRejoinAndItsButtonLeaves()
        {
            // Hal proposes, I accept, and his game opens the chat and tells me to join.
            var hal = new OtherAttendee(610);
            hal.Ping("Hal Dunn");
            hal.Voice(Me, VoiceChatEventKind.Propose);
            Press(KeyCode.Y);
            hal.Chat.Exchange();
            hal.KeepUp();
            // The 610_ prefix shows that the proposer's game opened the room.
            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName?.StartsWith("610_") == true, 10));
            var room = VoiceService.CurrentRoomName;
            var hud = Find<VoiceHudSubview>();
            Assert.True(((Button)hud.Get("_buttonExit")).gameObject.activeSelf);
            Assert.True(Host.FramesUntil(() => Listed().SequenceEqual(new[] { Me, 610 }), 5));

            Assert.True(VoiceService.WantTransmit);
            Press(KeyCode.M);
            Assert.False(VoiceService.WantTransmit);
            Press(KeyCode.M);
            Assert.True(VoiceService.WantTransmit);

            Press(KeyCode.G);
            // G opens the settings, the push-to-talk toggle is switched on, and Escape closes them
            // again.
            Run("on GameSettingsTopSubview._togglePushToTalk");
            Press(KeyCode.Escape);
            Assert.False(VoiceService.WantTransmit);
            // PressKey and ReleaseKey, each followed by one frame, let the held state be seen,
            // which a single Press would not show.
            Input.PressKey(KeyCode.M);
            Host.Frame();
            Assert.True(VoiceService.WantTransmit);
            Input.ReleaseKey(KeyCode.M);
            Host.Frame();
            Assert.False(VoiceService.WantTransmit);
            Press(KeyCode.G);
            Run("off GameSettingsTopSubview._togglePushToTalk");
            Press(KeyCode.Escape);

            // U leaves the room at once. The room must come back within 10 frames under the same
            // name and with the same members.
            Press(KeyCode.U);
            Assert.False(VoiceService.IsInRoom);
            Assert.True(Host.FramesUntil(() => VoiceService.CurrentRoomName == room && Listed().SequenceEqual(new[] { Me, 610 }), 10));

            Run("click VoiceHudSubview._buttonExit");
            Run("click ConfirmPopupSubview._buttonYes");
            Assert.True(Host.FramesUntil(() => !((Button)hud.Get("_buttonExit")).gameObject.activeSelf, 5));
            Assert.False(VoiceService.IsInRoom);
            hal.Exit();
        }

        /// <summary>
        /// The microphone dropdown shows the devices; choosing one sets the Recorder and saves the
        /// name, and the noise slider sets the Recorder's detection threshold.
        /// </summary>
        [Fact]
        public void TheSettingsListTheMicrophonesAndTheChosenOneAndNoiseLevelGoToTheRecorder()
        {
            var recorder = Find<Recorder>();
            Press(KeyCode.G);
            var mics = (TMP_Dropdown)Find<GameSettingsTopSubview>().Get("_dropdownMic");
            // The Photon entry comes first and the Unity device name second.
            Assert.Equal(new[] { "Stand-in Microphone Photon", "Stand-in Microphone" }, mics.options.Select(o => o.text));

            // Index 1 saves the device name as LastMicName and switches the Recorder to the Unity
            // type with that device.
            Run("choose GameSettingsTopSubview._dropdownMic 1");
            Assert.Equal("Stand-in Microphone", LocalModel.GetOrInit<GameSettingsData>().LastMicName);
            Assert.Equal((Recorder.MicType.Unity, "Stand-in Microphone"), (recorder.MicrophoneType, recorder.UnityMicrophoneDevice));
            Run("choose GameSettingsTopSubview._dropdownMic 0");
            // Index 0 switches the Recorder back to the Photon type.
            Assert.Equal(Recorder.MicType.Photon, recorder.MicrophoneType);

            ((Slider)Find<GameSettingsTopSubview>().Get("_sliderNoiseReduction")).value = 1f;
            // A slider value of 1 must give a threshold of 0.1, compared to four decimal places.
            Assert.Equal(0.1f, recorder.VoiceDetectionThreshold, 4);
        }
    }
}
