using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Modules.Lottery.Components;
using SelviVio.Activities.Modules.Lottery.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class LotteryTests : System.IDisposable
    {
        private const int Admin = PlayerRoleIds.ActivitiesAdmin, Player = Scenes.LotteryPlayerRole, Winner = Scenes.LotteryWinnerRole;

        public LotteryTests() => Start(BitMaskUtil.Add(0, Admin));

        public void Dispose() => Stop();

        [Fact]
        public void DrawPicksAnAnsweringCandidateAndTheWinnerSwapsTheirRole()
        {
            var shared = ChannelsUtil.GetVolatileSharedChannelName();
            var ann = new OtherChatUser(2, shared);
            Build(() => Scenes.Lottery(null));
            var board = Object.FindObjectOfType<LotteryVisualizer>();
            var crown = board.Field<List<GameObject>>("_gameObjectsToShowWhenFinish")[0];

            Assert.True(Host.FramesUntil(() => { ann.Exchange(); return ann.Last<RequestCandidatesData>() != null; }, 30 * 13));
            ann.SendTo(Me, new LotteryCandidateData { SenderUserId = 2, Name = "Ann" });
            Assert.True(Host.FramesUntil(() => { ann.Exchange(); return ann.Last<LotteryWinnerData>() != null; }, 30 * 3));
            Host.Frames(30 * 6);
            Assert.Equal(2, ann.Last<LotteryWinnerData>().WinnerUserId);
            Assert.Equal("Ann", board.GetComponentInChildren<Text>().text);
            Assert.True(crown.activeSelf);

            ChangeMyRoles(BitMaskUtil.Add(BitMaskUtil.Add(0, Admin), Player));
            ann.Publish(shared, new RequestCandidatesData { SenderUserId = 2, RandomRange = 1 });
            ann.Exchange();
            Assert.Equal(Me, ann.Last<LotteryCandidateData>().SenderUserId);
            ann.Publish(shared, new LotteryWinnerData { SenderUserId = 2, WinnerUserId = Me, WinnerName = "Me Myself" });
            ann.Exchange();
            Host.Frames(30 * 6);
            Assert.False(UsersModel.HasCurrentPlayerRole(Player));
            Assert.True(UsersModel.HasCurrentPlayerRole(Winner));
            Assert.Equal(LocalizationModule.GetLocalizationFor("actv.WonLottery"), BasicPopups.Message.Field<BaseTextLocalizer>("_textContent").Shown());
        }
    }
}
