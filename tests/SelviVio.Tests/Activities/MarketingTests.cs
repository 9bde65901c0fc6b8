/*
 * Tests the sponsor stand by walking onto it. With the scene's own settings, a confirm popup asks
 * first and Yes opens the URL. Once settings with Browser 2 are sent, a dialog with three choices
 * appears instead, and the third choice closes it without opening anything. Host.UrlOpened records
 * each URL that is opened.
 */
using System.Collections.Generic;
using SelviVio.Activities.Modules.Marketing.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Common.Popups.Dialog;
using SelviVio.Player;
using UnityEngine;
using Xunit;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class MarketingTests : System.IDisposable
    {
        public MarketingTests() => Start();

        public void Dispose() => Stop();

        [Fact]
        public void SponsorUrlOpensInTheChosenBrowserAndCancelOpensNothing()
        {
            const int id = Scenes.SponsorStandId;
            const string url = "https://sponsor.example/offer";
            var opened = new List<string>();
            System.Action<string> handler = opened.Add;
            // The handler is kept in a variable so that the same delegate can be unsubscribed at
            // the end.
            Host.UrlOpened += handler;
            var stand = Build(() => Scenes.SponsorStand(null)).transform.position;
            Wake(id);

            Walk(stand);
            Assert.True(BasicPopups.Confirm.gameObject.activeSelf);
            BasicPopups.Confirm.Click("_buttonYes");
            Assert.Equal(new[] { url }, opened);

            SendSettings(id, new UrlSettingsData { Url = url, Browser = 2, Version = 5 });
            // Walking ten metres away and back lets the stand's trigger fire a second time.
            Walk(stand + Vector3.right * 10);
            Walk(stand);
            var choices = BasicPopups.Dialog.GetComponentsInChildren<DialogItem>();
            Assert.Equal(3, choices.Length);
            choices[2].Click("_button");
            Host.UrlOpened -= handler;

            Assert.False(BasicPopups.Dialog.gameObject.activeSelf);
            // Only the first URL was opened; the third choice opened nothing.
            Assert.Single(opened);
        }
    }
}
