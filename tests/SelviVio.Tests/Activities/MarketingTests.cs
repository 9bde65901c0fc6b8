using System.Collections.Generic;
using SelviVio.Activities.Entities.Triggered;
using SelviVio.Activities.Modules.Marketing.Entities;
using SelviVio.Activities.Modules.Marketing.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Common.Popups.Dialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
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
            const int id = 16;
            const string url = "https://sponsor.example/offer";
            var opened = new List<string>();
            System.Action<string> handler = opened.Add;
            Host.UrlOpened += handler;
            ActionEntity stand = null;
            Activity<UrlActivity>(id, a =>
            {
                stand = World.Add<ActionEntity>();
                stand.gameObject.AddComponent<Touching>();
                stand.gameObject.SetActive(false);
                a.Set("_actionEntity", stand);
            });
            SendSettings(id, new UrlSettingsData { Url = url, Browser = 1 });
            Wake(id);

            stand.GetComponent<Touching>().Set(true);
            Assert.True(BasicPopups.Confirm.gameObject.activeSelf);
            ((Button)BasicPopups.Confirm.Get("_buttonYes")).Click();
            Assert.Equal(new[] { url }, opened);

            SendSettings(id, new UrlSettingsData { Url = url, Browser = 2, Version = 5 });
            stand.GetComponent<Touching>().Set(false);
            stand.GetComponent<Touching>().Set(true);
            var choices = BasicPopups.Dialog.GetComponentsInChildren<DialogItem>();
            Assert.Equal(3, choices.Length);
            ((Button)choices[2].Get("_button")).Click();
            Host.UrlOpened -= handler;

            Assert.False(BasicPopups.Dialog.gameObject.activeSelf);
            Assert.Single(opened);
        }
    }
}
