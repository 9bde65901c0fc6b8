using SelviVio.Player;
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Modules.Lottery.Components;
using SelviVio.Activities.Modules.Lottery.Entities;
using SelviVio.Activities.Modules.Lottery.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization;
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
    public class LotteryTests : System.IDisposable
    {
        private const int Admin = 20, Player = 21, Winner = 22;

        public LotteryTests() => Start(BitMaskUtil.Add(0, Admin));

        public void Dispose() => Stop();

        [Fact]
        public void DrawPicksAnAnsweringCandidateAndTheWinnerSwapsTheirRole()
        {
            var shared = ChannelsUtil.GetVolatileSharedChannelName();
            var ann = new OtherChatUser(2, shared);
            LotteryVisualizer visualizer = null;
            GameObject crown = null;
            Host.Build(() =>
            {
                visualizer = World.Add<LotteryVisualizer>();
                crown = Child(visualizer.gameObject, "crown");
                crown.SetActive(false);
                visualizer.Set("_text", World.Add<Text>(visualizer.gameObject)).Set("_gameObjectsToShowWhenFinish", new List<GameObject> { crown });
                World.Add<LotteryEntity>()
                    .Set("_requestCandidatesDelay", 1f).Set("_requestCandidatesTimeout", 1f).Set("_finishDuration", 1f)
                    .Set("_lotteryPlayerRoleId", Player).Set("_lotteryWinnerRoleId", Winner).Set("_lotteryAdminRoleId", Admin)
                    .Set("_lotteryVisualizers", new List<LotteryVisualizer> { visualizer });
            });

            Assert.True(Host.FramesUntil(() => { ann.Exchange(); return ann.Last<RequestCandidatesData>() != null; }, 100));
            ann.SendTo(Me, new LotteryCandidateData { SenderUserId = 2, Name = "Ann" });
            Assert.True(Host.FramesUntil(() => { ann.Exchange(); return ann.Last<LotteryWinnerData>() != null; }, 100));
            Host.Frames(60);
            Assert.Equal(2, ann.Last<LotteryWinnerData>().WinnerUserId);
            Assert.Equal("Ann", visualizer.GetComponentInChildren<Text>().text);
            Assert.True(crown.activeSelf);

            ChangeMyRoles(BitMaskUtil.Add(BitMaskUtil.Add(0, Admin), Player));
            ann.Publish(shared, new RequestCandidatesData { SenderUserId = 2, RandomRange = 1 });
            ann.Exchange();
            Assert.Equal(Me, ann.Last<LotteryCandidateData>().SenderUserId);
            ann.Publish(shared, new LotteryWinnerData { SenderUserId = 2, WinnerUserId = Me, WinnerName = "Me Myself" });
            ann.Exchange();
            Host.Frames(40);
            Assert.False(UsersModel.HasCurrentPlayerRole(Player));
            Assert.True(UsersModel.HasCurrentPlayerRole(Winner));
            Assert.Equal(LocalizationModule.GetLocalizationFor("actv.WonLottery"), ((BaseTextLocalizer)BasicPopups.Message.Get("_textContent")).Shown());
        }
    }
}
