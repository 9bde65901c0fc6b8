using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Polls.Components.Activators;
using SelviVio.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Activities.Modules.Polls.Components.Items.Diagram;
using SelviVio.Activities.Modules.Polls.Components.Items.FigureColor;
using SelviVio.Activities.Modules.Polls.Components.Items.Table;
using SelviVio.Activities.Modules.Polls.Entities;
using SelviVio.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Activities.Modules.Polls.Model.Data.Volatile;
using SelviVio.Activities.Modules.Polls.Model.DataHolders;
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
using SelviVio.Tests.Chat;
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
        private readonly PollsHudSubview _hud;
        private readonly OtherChatUser _ann;
        private readonly OtherChatUser _bob;

        public PollsTests()
        {
            Start();
            PollsHudSubview hud = null;
            Host.Build(() => hud = BuildPollsHud());
            _hud = hud;
            var nearby = ChannelsUtil.GetVolatileNearbyRoomsChannelName(Room);
            _ann = new OtherChatUser(2, nearby, ChannelsUtil.GetVolatileRoomChannelName(Room));
            _bob = new OtherChatUser(3, nearby);
            PlayersModel.HandleRoomJoined(Room, new List<int> { 2, 3 });
        }

        public void Dispose() => Stop();

        private static T Questions<T>(GameObject parent) where T : BaseQuestionsPopupSubview
        {
            var popup = World.Add<T>(parent);
            var go = popup.gameObject;
            var answer = Prefab<TextAnswerItem>(a => a.Set("_text", Localizer(a.gameObject)).Set("_button", World.Add<Button>(a.gameObject)).Set("_toggle", World.Add<Toggle>(a.gameObject)));
            return popup.Set("_transformItemsContainer", Child(go).transform).Set("_textQuestion", Localizer(go)).Set("_textResult", Localizer(go))
                .Set("_textTime", Text(go)).Set("_buttonFinish", World.Add<Button>(go)).Set("_buttonSend", World.Add<Button>(go)).Set("_itemPrefab", answer);
        }

        private static PictureAnswerItem Picture() =>
            Prefab<PictureAnswerItem>(a => a.Set("_image", World.Add<Image>(a.gameObject)).Set("_button", World.Add<Button>(a.gameObject)));

        private static PollsHudSubview BuildPollsHud()
        {
            var hud = World.Add<PollsHudSubview>();
            var go = hud.gameObject;
            var pictures = World.Add<PicturesPollPopupSubview>(go);
            pictures.Set("_transformItemsContainer", Child(pictures.gameObject).transform).Set("_textQuestion", Localizer(pictures.gameObject))
                .Set("_textResult", Localizer(pictures.gameObject)).Set("_buttonOk", World.Add<Button>(pictures.gameObject)).Set("_itemPrefab", Picture());
            var figureColor = World.Add<FigureColorPollPopupSubview>(go);
            figureColor.Set("_transformItemsContainer", Child(figureColor.gameObject).transform).Set("_textQuestion", Localizer(figureColor.gameObject)).Set("_itemPrefab", Picture());
            var theme = World.Add<ThemePopupSubview>(go);
            theme.Set("_textTitle", Localizer(theme.gameObject)).Set("_textTheme", Localizer(theme.gameObject)).Set("_buttonOk", World.Add<Button>(theme.gameObject));
            return hud.Set("_picturesPollPopupSubview", pictures).Set("_matrixPollPopupSubview", Questions<MatrixPollPopupSubview>(go))
                .Set("_diagramPollPopupSubview", Questions<DiagramPollPopupSubview>(go)).Set("_finalPollPopupSubview", Questions<FinalPollPopupSubview>(go))
                .Set("_tablePollPopupSubview", Questions<TablePollPopupSubview>(go)).Set("_figureColorPollPopupSubview", figureColor).Set("_themePopupSubview", theme);
        }

        private T Shown<T>(string field) where T : Component
        {
            var popup = (T)_hud.Get(field);
            Assert.True(popup.gameObject.activeSelf);
            return popup;
        }

        private static void Answer(Component popup, int index) =>
            ((Button)popup.GetComponentsInChildren<TextAnswerItem>()[index].Get("_button")).Click();

        private static QuestionHolder Question(GameObject container, float score, params int[] right)
        {
            var holder = World.Add<QuestionHolder>(container);
            holder._data = new QuestionData { _question = "Q" + score, _answers = new List<string> { "A", "B", "C" }, _rightAnswers = right.ToList(), _score = score };
            return holder;
        }

        /// <summary>What another user's client sends when they answer.</summary>
        private static void Answered(OtherChatUser other, int userId, UniversalSerializedData answer)
        {
            other.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(Room), new UniversalSessionUserData { UserId = userId, Version = 10 + (int)answer.Long % 7, Data = answer });
            other.Exchange();
        }

        private static T Visualizer<T>(System.Action<T> setup) where T : Component
        {
            T visualizer = null;
            Host.Build(() =>
            {
                visualizer = World.Add<T>();
                setup(visualizer.Set("_gameObjectContainer", Child(visualizer.gameObject)));
            });
            Host.Frames(10);
            return visualizer;
        }

        [Fact]
        public void DiagramAndTableAnswersAreSentAndAggregatedOverTheObservedUsers()
        {
            const int diagram = 22, table = 23;
            Activity<DiagramPollActivity>(diagram);
            SendSettings(diagram, new DiagramPollSettingsData { Question = "Best?", Answers = new[] { "A", "B", "C" } });
            Wake(diagram);
            var start = ActivitiesUtil.GetActivityStartId(diagram);
            Answer(Shown<DiagramPollPopupSubview>("_diagramPollPopupSubview"), 1);
            Answered(_ann, 2, new UniversalSerializedData { Long = start, IntArray = new[] { 0 } });
            Answered(_bob, 3, new UniversalSerializedData { Long = start, IntArray = new[] { 1 } });
            var legend = Visualizer<DiagramVisualizerItem>(v => v.Set("_textQuestion", Localizer(v.gameObject)).Set("_transformItemsContainer", Child(v.gameObject).transform)
                .Set("_itemPrefab", Prefab<DiagramLegendItem>(l => l.Set("_image", World.Add<Image>(l.gameObject)).Set("_textPercent", Text(l.gameObject)).Set("_textLegend", Localizer(l.gameObject))))
                .Set("_diagramItem", World.Add<DiagramItem>(v.gameObject).Set("_transformItemsContainer", Child(v.gameObject).transform).Set("_itemPrefab", Prefab<Image>())));
            Assert.False(((Component)_hud.Get("_diagramPollPopupSubview")).gameObject.activeSelf);
            Assert.Equal(new[] { "33.3%", "66.7%", "0.0%" }, legend.GetComponentsInChildren<DiagramLegendItem>().Select(l => ((TMP_Text)l.Get("_textPercent")).text));
            Wake(diagram, false);

            Activity<TablePollActivity>(table, a =>
            {
                var questions = Child(a.gameObject);
                Question(questions, 2, 0);
                Question(questions, 3, 1);
                a.Set("_gameObjectQuestionsContainer", questions);
            });
            SendSettings(table, new TablePollSettingsData { NumInTable = 2 });
            Wake(table);
            start = ActivitiesUtil.GetActivityStartId(table);
            var popup = Shown<TablePollPopupSubview>("_tablePollPopupSubview").Set("_result", "Score {0}");
            Answer(popup, 0);
            Answer(popup, 0);
            Assert.Equal("Score 2", ((BaseTextLocalizer)popup.Get("_textResult")).Shown());
            Answered(_ann, 2, new UniversalSerializedData { Long = start, FloatArray = new[] { 5f, 30f } });
            Answered(_bob, 3, new UniversalSerializedData { Long = start, FloatArray = new[] { 2f, 10f } });
            UsersModel.GetBadge(2).Name = "Ann";
            var rows = Visualizer<TableVisualizerItem>(v => v.Set("_transformItemsContainer", Child(v.gameObject).transform)
                .Set("_itemPrefab", Prefab<TableRowItem>(r => r.Set("_textScore", Text(r.gameObject)).Set("_textTime", Text(r.gameObject)).Set("_textName", Localizer(r.gameObject)))));
            Assert.Equal(new[] { "Ann", "Me Myself" }, rows.GetComponentsInChildren<TableRowItem>().Select(r => ((BaseTextLocalizer)r.Get("_textName")).Shown()));
        }

        [Fact]
        public void TeamCaptainPicksFigureAndColourForTheTeamAndEachTeamGetsItsCard()
        {
            const int id = 24, captain = 50, red = 51, blue = 52;
            ChangeMyRoles(BitMaskUtil.Add(BitMaskUtil.Add(0, captain), red));
            _ann.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(Room), new PlayerRoleData { UserId = 2, Version = 1, Mask = BitMaskUtil.Add(0, blue) });
            var sprites = new List<Sprite> { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };
            var colors = new List<Color> { Color.red, Color.blue };
            Activity<FigureColorPollActivity>(id, a => a.Set("_sprites", sprites).Set("_colors", colors).Set("_playerRoleCaptain", captain));
            SendSettings(id, new FigureColorSettingsData());
            Wake(id);
            Answered(_ann, 2, new UniversalSerializedData { Long = ActivitiesUtil.GetActivityStartId(id), IntArray = new[] { 0, 1 } });

            Host.Build(() => World.Add<TeamFigureColorPollActivator>());
            Host.Frame();
            var popup = Shown<FigureColorPollPopupSubview>("_figureColorPollPopupSubview");
            ((Button)popup.GetComponentsInChildren<PictureAnswerItem>()[1].Get("_button")).Click();
            ((Button)popup.GetComponentsInChildren<PictureAnswerItem>()[0].Get("_button")).Click();
            _ann.Exchange();
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(1, _ann.Last<FigureColorVolatileData>().FigureIndex);

            var cards = Visualizer<FigureColorVisualizerItem>(v => v.Set("_transformItemsContainer", Child(v.gameObject).transform).Set("_groups", new List<int> { red, blue })
                .Set("_sprites", sprites).Set("_colors", colors)
                .Set("_itemPrefab", Prefab<FigureColorItem>(f => f.Set("_image", World.Add<Image>(f.gameObject)).Set("_textName", Localizer(f.gameObject)))))
                .GetComponentsInChildren<FigureColorItem>().Select(c => (Image)c.Get("_image")).ToList();
            Assert.Equal(2, cards.Count);
            Assert.Contains(cards, c => c.sprite == sprites[1] && c.color == Color.red);
            Assert.Contains(cards, c => c.sprite == sprites[0] && c.color == Color.blue);
        }

        [Fact]
        public void PicturesMatrixAndThemeShowEachUserTheirOwnResult()
        {
            const int pictures = 25, matrix = 26, theme = 27;
            Activity<PicturesPollActivity>(pictures, a => a.Set("_data", new PicturesPollData
            {
                _question = "Pick one",
                _pictureAnswers = new List<PicturesPollData.PictureAnswer> { new PicturesPollData.PictureAnswer { _result = "Calm" }, new PicturesPollData.PictureAnswer { _result = "Bold" } },
            }));
            Wake(pictures);
            var picturesPopup = Shown<PicturesPollPopupSubview>("_picturesPollPopupSubview");
            ((Button)picturesPopup.GetComponentsInChildren<PictureAnswerItem>()[1].Get("_button")).Click();
            Assert.Equal("Bold", ((BaseTextLocalizer)picturesPopup.Get("_textResult")).Shown());

            Activity<MatrixPollActivity>(matrix, a =>
            {
                var questions = Child(a.gameObject);
                Question(questions, 1);
                Question(questions, 1);
                var results = Child(a.gameObject);
                World.Add<MatrixResultHolder>(results)._data = new MatrixResultData { _answers = new List<int> { 0, 0 }, _resultIndex = 0 };
                World.Add<MatrixResultHolder>(results)._data = new MatrixResultData { _answers = new List<int> { 0, 2 }, _resultIndex = 1 };
                a.Set("_gameObjectQuestionsContainer", questions).Set("_gameObjectMatrixResultsContainer", results).Set("_results", new List<string> { "Planner", "Explorer" });
            });
            Wake(matrix);
            var matrixPopup = Shown<MatrixPollPopupSubview>("_matrixPollPopupSubview");
            Answer(matrixPopup, 0);
            Answer(matrixPopup, 2);
            Assert.Equal("Explorer", ((BaseTextLocalizer)matrixPopup.Get("_textResult")).Shown());

            ChangeMyRoles(BitMaskUtil.Add(0, 62));
            Activity<ThemeActivity>(theme, a => a.Set("_groups", new List<int> { 60, 61, 62 }));
            SendSettings(theme, new ThemeSettingsData { Title = "Your topic", IndexOffset = 1, Themes = new[] { "Cost", "Speed", "Risk" } });
            Wake(theme);
            Assert.Equal("Cost", ((BaseTextLocalizer)Shown<ThemePopupSubview>("_themePopupSubview").Get("_textTheme")).Shown());
        }

        [Fact]
        public void FinalTestIsOfferedOnceAndItsResultIsStoredWithTheAttendee()
        {
            const int id = 28;
            FinalPollActivity activity = Activity<FinalPollActivity>(id, a =>
            {
                a.gameObject.AddComponent<Touching>().Set(true);
                var questions = Child(a.gameObject);
                Question(questions, 4, 2);
                a.Set("_gameObjectQuestionsContainer", questions).Set("_delay", 1f);
            });
            Wake(id);
            Host.Frames(40);
            ((Button)BasicPopups.Confirm.Get("_buttonYes")).Click();
            var popup = Shown<FinalPollPopupSubview>("_finalPollPopupSubview").Set("_result", "{0} points");
            Answer(popup, 2);
            Assert.Equal("4 points", ((BaseTextLocalizer)popup.Get("_textResult")).Shown());

            UniversalServerUserData stored = null;
            ServerService.RequestUser<UniversalServerUserData>(77, Me, 0, d => stored = d);
            Host.Frames(3);
            Assert.Equal(new[] { 1 }, stored.Data.IntArray);
            Assert.Equal(4f, stored.Data.FloatArray[0]);
            Assert.Equal(new[] { "me@example.org", "Me Myself" }, stored.Data.StringArray.Take(2));

            activity.GetComponent<Touching>().Set(false);
            activity.GetComponent<Touching>().Set(true);
            Host.Frames(40);
            Assert.False(BasicPopups.Confirm.gameObject.activeSelf);
        }
    }
}
