/*
 * Checks the contest activity. Once it wakes, the contest subview shows, and the same answer is
 * clicked twice, five seconds apart. Another user listens on the activity's server channel and
 * receives the scoreboard. The test then checks the result, the time and the scoreboard row. Last,
 * it finishes the contest and turns the activator off and on, and expects the subview to stay
 * hidden.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Modules.Questions.Components;
using SelviVio.Activities.Modules.Questions.Subviews;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Player;
using UnityEngine;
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
            const int id = Scenes.ContestId;
            Build(() => Scenes.Contest(null, null));
            var contest = Object.FindObjectOfType<ContestTopSubview>(true);
            var activator = Object.FindObjectOfType<ContestActivator>(true);
            var other = new OtherChatUser(5, ChannelsUtil.GetServerActivityChannelName(id, 2));
            Wake(id);

            Host.Frame();
            Assert.True(contest.gameObject.activeSelf);
            contest.GetComponentsInChildren<AnswerContentItem>()[1].Click("_button");
            // At thirty frames a second, these 150 frames are the five seconds that the time label
            // then shows as "00:05".
            Host.Frames(30 * 5);
            // The second click on the same answer isn't scored again: the result stays 2 and the
            // scoreboard still holds a single row.
            contest.GetComponentsInChildren<AnswerContentItem>()[1].Click("_button");
            other.Exchange();

            Assert.Equal("2", contest.Field<BaseTextLocalizer>("_textResult").Shown());
            Assert.Equal("00:05", contest.Field<BaseTextLocalizer>("_textTime").Shown());
            var row = Assert.Single(other.Last<ScoreboardData>().Rows);
            Assert.Equal(2 * 17, row.Scores[0]);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));

            contest.Click("_buttonFinish");
            // Turning the activator off and on makes it check again, and a finished contest
            // doesn't come back.
            activator.gameObject.SetActive(false);
            activator.gameObject.SetActive(true);
            Host.Frames(2);
            Assert.False(contest.gameObject.activeSelf);
        }
    }
}
