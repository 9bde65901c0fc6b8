using SelviVio.Player;
using System.Collections.Generic;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Modules.Questions.Components;
using SelviVio.Activities.Modules.Questions.Entities;
using SelviVio.Activities.Modules.Questions.Model.Data;
using SelviVio.Activities.Modules.Questions.Model.DataHolders;
using SelviVio.Activities.Modules.Questions.Subviews;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Tests.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class ContestTests : System.IDisposable
    {
        public ContestTests() => Start();

        public void Dispose() => Stop();

        [Fact]
        public void ContestScoresRightAnswersOnceAndPutsScoreAndTimeOnTheScoreboard()
        {
            const int id = 20;
            var questionPrefab = Prefab<ContentItem>(c => c.Set("_text", Localizer(c.gameObject))).gameObject;
            var answerPrefab = Prefab<AnswerContentItem>(c => c.Set("_text", Localizer(c.gameObject)).Set("_button", World.Add<Button>(c.gameObject))).gameObject;
            var answersPrefab = Prefab<Transform>().gameObject;
            QuestionData Question(float score, int rightIndex) => new QuestionData
            {
                _questionPrefab = questionPrefab, _answersContainerPrefab = answersPrefab, _answerPrefab = answerPrefab, _score = score, _rightIndex = rightIndex,
                _question = new ContentData { _textId = "Q" + score }, _answers = new List<ContentData> { new ContentData { _textId = "A" }, new ContentData { _textId = "B" } },
            };
            Activity<ContestActivity>(id, a =>
            {
                var questions = Child(a.gameObject);
                World.Add<QuestionHolder>(questions)._data = Question(2, 1);
                World.Add<QuestionHolder>(questions)._data = Question(3, 0);
                a.Set("_questionsContainer", questions).Set("_numScores", 2).Set("_scoreKinds", new List<ScoreKind> { ScoreKind.Default, ScoreKind.Time })
                    .Set("_visual2ScoreMultipliers", new List<int> { 17, -1 });
            });
            ContestTopSubview contest = null;
            ContestActivator activator = null;
            Host.Build(() =>
            {
                var hud = World.Add<QuestionsHudSubview>();
                contest = Part<ContestTopSubview, ContestActivityIdProvider>(hud.gameObject);
                contest.Set("_pageContainer", Child(contest.gameObject).transform).Set("_gameObjectResult", Child(contest.gameObject))
                    .Set("_textResult", Localizer(contest.gameObject)).Set("_textTime", Localizer(contest.gameObject)).Set("_buttonFinish", World.Add<Button>(contest.gameObject));
                contest.gameObject.SetActive(false);
                hud.Set("_contestSubview", contest);
                activator = Part<ContestActivator, ContestActivityIdProvider>();
                ShownWhile<ContestActivityStateCondition>(activator.gameObject);
            });
            SendSettings(id, new ContestSettingsData());
            var other = new OtherChatUser(5, ChannelsUtil.GetServerActivityChannelName(id, 2));
            Wake(id);

            Host.Frame();
            Assert.True(contest.gameObject.activeSelf);
            ((Button)contest.GetComponentsInChildren<AnswerContentItem>()[1].Get("_button")).Click();
            Host.Frames(30 * 5);
            ((Button)contest.GetComponentsInChildren<AnswerContentItem>()[1].Get("_button")).Click();
            other.Exchange();

            Assert.Equal("2", ((BaseTextLocalizer)contest.Get("_textResult")).Shown());
            Assert.Equal("00:05", ((BaseTextLocalizer)contest.Get("_textTime")).Shown());
            var row = Assert.Single(other.Last<ScoreboardData>().Rows);
            Assert.Equal(2 * 17, row.Scores[0]);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));

            ((Button)contest.Get("_buttonFinish")).Click();
            activator.gameObject.SetActive(false);
            activator.gameObject.SetActive(true);
            Host.Frames(2);
            Assert.False(contest.gameObject.activeSelf);
        }
    }
}
