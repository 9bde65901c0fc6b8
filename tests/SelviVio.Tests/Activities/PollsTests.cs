/*
 * Tests the polls HUD end to end: each test wakes a poll, clicks answers in its popup, has the
 * other chat users publish their own answers, then checks the popups, the visualizers and what the
 * others received. The constructor builds the HUD and joins users 2 and 3 to the room, so the
 * polls have users besides the local one to aggregate. Answered wraps each outside answer in
 * session user data with a rising version and delivers it at once. Every test ends through
 * Dispose, which calls Stop.
 */
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Activities.Modules.Polls.Components.Items.Diagram;
using SelviVio.Activities.Modules.Polls.Components.Items.FigureColor;
using SelviVio.Activities.Modules.Polls.Components.Items.Table;
using SelviVio.Activities.Modules.Polls.Entities;
using SelviVio.Activities.Modules.Polls.Model.Data.Volatile;
using SelviVio.Activities.Modules.Polls.Subviews;
using SelviVio.App.Model.Players;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Server;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class PollsTests : System.IDisposable
    {
        /// <summary>
        /// Built once per test; every popup is then read from its private fields by name.
        /// </summary>
        private readonly PollsHudSubview _hud;
        /// <summary>
        /// Ann is created with both the nearby-rooms and the room channel, so the tests read what
        /// the local client sent from her last received data.
        /// </summary>
        private readonly OtherChatUser _ann;
        /// <summary>
        /// Bob gets only the nearby-rooms channel; the tests use him just to publish answers.
        /// </summary>
        private readonly OtherChatUser _bob;

        public PollsTests()
        {
            Start();
            _hud = Build(() => Scenes.Polls(null, null));
            var nearby = ChannelsUtil.GetVolatileNearbyRoomsChannelName(Room);
            _ann = new OtherChatUser(2, nearby, ChannelsUtil.GetVolatileRoomChannelName(Room));
            _bob = new OtherChatUser(3, nearby);
            // Joins ids 2 and 3 to the room, the same ids that Answered later writes into the
            // published data.
            PlayersModel.HandleRoomJoined(Room, new List<int> { 2, 3 });
        }

        public void Dispose() => Stop();

        /// <summary>
        /// Asserts the popup is active before returning it, so a test fails at the first hidden
        /// popup instead of clicking into it.
        /// </summary>
        private T Shown<T>(string field) where T : Component
        {
            var popup = _hud.Field<T>(field);
            Assert.True(popup.gameObject.activeSelf);
            return popup;
        }

        /// <summary>
        /// Takes the answer in child order; an index past the last answer throws instead of
        /// clicking anything.
        /// </summary>
        private static void Answer(Component popup, int index) =>
            popup.GetComponentsInChildren<TextAnswerItem>()[index].Click("_button");

        /// <summary>The result a questions popup shows, as its own format writes it.</summary>
        private static string Result(Component popup, object score) => string.Format(popup.Field<string>("_result"), score);

        /// <summary>
        /// Starts at 10, so the first Answered sends version 11, the next 12, and so on through the
        /// whole test, each newer than the last.
        /// </summary>
        private int _version = 10;

        /// <summary>What another user's client sends when they answer, each answer a newer version of their data.</summary>
        private void Answered(OtherChatUser other, int userId, UniversalSerializedData answer)
        {
            // The user id comes from the argument, not from the sender object, and the start id in
            // the payload must match the running poll's.
            other.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(Room), new UniversalSessionUserData { UserId = userId, Version = ++_version, Data = answer });
            // Delivers the publish right away, so the answer is in before the next frames run.
            other.Exchange();
        }

        [Fact]
        public void DiagramAndTableAnswersAreSentAndAggregatedOverTheObservedUsers()
        {
            const int diagram = Scenes.DiagramPollId, table = Scenes.TablePollId;
            Wake(diagram);
            // Other users' answers carry this start id in Long and their chosen indices in
            // IntArray or FloatArray.
            var start = ActivitiesUtil.GetActivityStartId(diagram);
            Answer(Shown<DiagramPollPopupSubview>("_diagramPollPopupSubview"), 1);
            Answered(_ann, 2, new UniversalSerializedData { Long = start, IntArray = new[] { 0 } });
            Answered(_bob, 3, new UniversalSerializedData { Long = start, IntArray = new[] { 1 } });
            Host.Frames(10);
            var legend = Object.FindObjectOfType<DiagramVisualizerItem>();
            // Answering is expected to close the diagram popup.
            Assert.False(_hud.Field<Component>("_diagramPollPopupSubview").gameObject.activeSelf);
            // The legend keeps the answers' order.
            Assert.Equal(new[] { "Keynote 33.3%", "Panel 66.7%", "Demo 0.0%" }, legend.GetComponentsInChildren<DiagramLegendItem>()
                .Select(l => l.Field<BaseTextLocalizer>("_textLegend").Shown() + " " + l.Field<TMP_Text>("_textPercent").text));
            Wake(diagram, false);

            Wake(table);
            start = ActivitiesUtil.GetActivityStartId(table);
            var popup = Shown<TablePollPopupSubview>("_tablePollPopupSubview");
            // Two clicks on answer 0 are expected to give a result of 2, written with the popup's
            // own _result format.
            Answer(popup, 0);
            Answer(popup, 0);
            Assert.Equal(Result(popup, 2), popup.Field<BaseTextLocalizer>("_textResult").Shown());
            Answered(_ann, 2, new UniversalSerializedData { Long = start, FloatArray = new[] { 5f, 30f } });
            Answered(_bob, 3, new UniversalSerializedData { Long = start, FloatArray = new[] { 2f, 10f } });
            // Names are set before the frames run, so the table rows show them.
            UsersModel.GetBadge(2).Name = "Ann";
            UsersModel.GetBadge(3).Name = "Bob";
            Host.Frames(10);
            var rows = Object.FindObjectOfType<TableVisualizerItem>();
            // The expected order puts Ann, who sent 5 and 30, above the local user and Bob, who
            // sent 2 and 10, below.
            Assert.Equal(new[] { "Ann", "Me Myself", "Bob" }, rows.GetComponentsInChildren<TableRowItem>().Select(r => r.Field<BaseTextLocalizer>("_textName").Shown()));
        }

        [Fact]
        public void TeamDiagramAndTablePollsOpenForTheTeamsWhoseCaptainAnswersForThem()
        {
            // Without team roles, waking the team diagram poll leaves its popup closed.
            Wake(Scenes.TeamDiagramPollId);
            Assert.False(_hud.Field<Component>("_diagramPollPopupSubview").gameObject.activeSelf);
            Wake(Scenes.TeamDiagramPollId, false);

            // Combines the captain and green team bits into one mask, starting from 0.
            ChangeMyRoles(BitMaskUtil.Add(BitMaskUtil.Add(0, Scenes.CaptainRole), Scenes.GreenTeamRole));
            Wake(Scenes.TeamDiagramPollId);
            Answer(Shown<DiagramPollPopupSubview>("_diagramPollPopupSubview"), 0);
            _ann.Exchange();
            // The captain's answer is expected to reach Ann as finish-answers data.
            Assert.NotNull(_ann.Last<FinishAnswersVolatileData>());
            Wake(Scenes.TeamDiagramPollId, false);
            Wake(Scenes.TeamTablePollId);
            Shown<TablePollPopupSubview>("_tablePollPopupSubview");
        }

        [Fact]
        public void TeamCaptainPicksFigureAndColourForTheTeamAndEachTeamGetsItsCard()
        {
            const int id = Scenes.FigureColorPollId, captain = Scenes.CaptainRole, red = Scenes.RedTeamRole, blue = Scenes.BlueTeamRole;
            ChangeMyRoles(BitMaskUtil.Add(BitMaskUtil.Add(0, captain), red));
            // Ann's role mask holds only the blue team bit, so there are two teams, each with its
            // own card.
            _ann.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(Room), new PlayerRoleData { UserId = 2, Version = 1, Mask = BitMaskUtil.Add(0, blue) });
            // Sprites are read from the activity, so the cards can be compared by reference.
            var sprites = Object.FindObjectOfType<FigureColorPollActivity>().Field<List<Sprite>>("_sprites");
            Wake(id);
            Answered(_ann, 2, new UniversalSerializedData { Long = ActivitiesUtil.GetActivityStartId(id), IntArray = new[] { 0, 1 } });

            var popup = Shown<FigureColorPollPopupSubview>("_figureColorPollPopupSubview");
            // The first click's index, 1, is what goes out as the figure index; the second click
            // is expected to close the popup.
            popup.GetComponentsInChildren<PictureAnswerItem>()[1].Click("_button");
            popup.GetComponentsInChildren<PictureAnswerItem>()[0].Click("_button");
            _ann.Exchange();
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(1, _ann.Last<FigureColorVolatileData>().FigureIndex);

            Host.Frames(10);
            var cards = Object.FindObjectOfType<FigureColorVisualizerItem>().GetComponentsInChildren<FigureColorItem>().Select(c => c.Field<Image>("_image")).ToList();
            Assert.Equal(2, cards.Count);
            // My red team's card uses sprite 1, from my first click, and Ann's blue card uses
            // sprite 0, the first value of her answer array.
            Assert.Contains(cards, c => c.sprite == sprites[1] && c.color == Color.red);
            Assert.Contains(cards, c => c.sprite == sprites[0] && c.color == Color.blue);
        }

        [Fact]
        public void PicturesMatrixAndThemeShowEachUserTheirOwnResult()
        {
            Wake(Scenes.PicturesPollId);
            var picturesPopup = Shown<PicturesPollPopupSubview>("_picturesPollPopupSubview");
            picturesPopup.GetComponentsInChildren<PictureAnswerItem>()[1].Click("_button");
            Assert.Equal("Bold", picturesPopup.Field<BaseTextLocalizer>("_textResult").Shown());

            Wake(Scenes.MatrixPollId);
            var matrixPopup = Shown<MatrixPollPopupSubview>("_matrixPollPopupSubview");
            Answer(matrixPopup, 0);
            Answer(matrixPopup, 2);
            Assert.Equal("Explorer", matrixPopup.Field<BaseTextLocalizer>("_textResult").Shown());

            // The theme shown depends on my team, so the green team bit is set first.
            ChangeMyRoles(BitMaskUtil.Add(0, Scenes.GreenTeamRole));
            Wake(Scenes.ThemeId);
            Assert.Equal("Cost", Shown<ThemePopupSubview>("_themePopupSubview").Field<BaseTextLocalizer>("_textTheme").Shown());
        }

        [Fact]
        public void FinalTestIsOfferedOnceAndItsResultIsStoredWithTheAttendee()
        {
            var desk = Object.FindObjectOfType<FinalPollActivity>().transform.position;
            Walk(desk);
            Wake(Scenes.FinalTestId);
            // Waits 30 * 10 + 10 = 310 frames at the desk before the confirm popup is answered.
            Host.Frames(30 * 10 + 10);
            BasicPopups.Confirm.Click("_buttonYes");
            var popup = Shown<FinalPollPopupSubview>("_finalPollPopupSubview");
            Answer(popup, 2);
            Assert.Equal(Result(popup, 4), popup.Field<BaseTextLocalizer>("_textResult").Shown());

            UniversalServerUserData stored = null;
            // Reads back what the server stored for me in this event.
            ServerService.RequestUser<UniversalServerUserData>(EventId, Me, 0, d => stored = d);
            Host.Frames(3);
            Assert.Equal(new[] { 1 }, stored.Data.IntArray);
            Assert.Equal(4f, stored.Data.FloatArray[0]);
            // Only the first two strings are checked: the attendee's address and name.
            Assert.Equal(new[] { "me@example.org", "Me Myself" }, stored.Data.StringArray.Take(2));

            // Walks 10 units away and back, then waits the same 310 frames; no confirm shows, so
            // the test is offered once.
            Walk(desk + Vector3.right * 10);
            Walk(desk);
            Host.Frames(30 * 10 + 10);
            Assert.False(BasicPopups.Confirm.gameObject.activeSelf);
        }
    }
}
