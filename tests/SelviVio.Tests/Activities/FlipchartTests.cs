using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Modules.Flipchart.Components;
using SelviVio.Activities.Modules.Flipchart.Entities;
using SelviVio.Activities.Modules.Flipchart.Model;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.Core.Modules.Navigation.Components;
using SelviVio.Core.Services.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class FlipchartTests : System.IDisposable
    {
        private const int Team = 30;

        public FlipchartTests() => Start();

        public void Dispose() => Stop();

        private static FlipchartResultsData SavedResults()
        {
            FlipchartResultsData saved = null;
            FlipchartResultsModel.GetResults(Team, d => saved = d);
            Host.Frames(3);
            return saved;
        }

        [Fact]
        public void TeamBoardIsEditedSentAndShownAgainUntilTheNextRun()
        {
            const int id = 18;
            FlipchartEditingPopupSubview popup = null;
            GameObject activator = null;
            Host.Build(() =>
            {
                var hud = World.Add<FlipchartEditingHudSubview>();
                popup = World.Add<FlipchartEditingPopupSubview>(hud.gameObject);
                popup.Set("_textQuestion", Text(popup.gameObject)).Set("_imageBackground", World.Add<Image>(popup.gameObject))
                    .Set("_buttonNextBackground", World.Add<Button>(popup.gameObject)).Set("_buttonSend", World.Add<Button>(popup.gameObject))
                    .Set("_transformLeftZone", World.Add<RectTransform>(popup.gameObject)).Set("_transformRightZone", World.Add<RectTransform>(popup.gameObject));
                hud.Set("_popupSubview", popup);
            });
            var board = Activity<FlipchartActivity>(id, a =>
            {
                GameObject Side()
                {
                    var side = Child(a.gameObject);
                    World.Add<Button>(side).gameObject.AddComponent<FlipchartCard>();
                    return side;
                }
                var left = Side();
                World.Add<Button>(left).gameObject.AddComponent<FlipchartCard>();
                var backgrounds = new[] { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) };
                a.Set("_question", "Sort them").Set("_leftCards", left.transform).Set("_rightCards", Side().transform).Set("_spritesBackgrounds", backgrounds);
                activator = Child(a.gameObject);
                activator.SetActive(false);
                activator.AddComponent<FlipchartEditingActivator>().Set("_playerRoleCondition", RoleCondition(activator, Team)).Set("_roomCondition", activator.AddComponent<RoomCondition>());
            });
            SendSettings(id, new FlipchartBaseSettingsData());
            Wake(id);

            activator.SetActive(true);
            Host.Frames(6);
            Assert.Equal("Sort them", ((TMP_Text)popup.Get("_textQuestion")).text);
            var right = (RectTransform)popup.Get("_transformRightZone");
            var cards = popup.GetComponentsInChildren<FlipchartCard>();
            Assert.Equal(new[] { false, false, true }, cards.Select(c => c.transform.parent == right));
            cards[0].GetComponent<Button>().Click();
            ((Button)popup.Get("_buttonNextBackground")).Click();
            ((Button)popup.Get("_buttonSend")).Click();
            Host.Frames(3);
            var saved = SavedResults();
            Assert.Equal(new[] { true, false, true }, saved.CardsResults);
            Assert.Equal(0, saved.BackgroundSpriteIndex);

            activator.SetActive(false);
            activator.SetActive(true);
            Host.Frames(6);
            Assert.Equal(2, right.childCount);
            Assert.True(((Image)popup.Get("_imageBackground")).enabled);

            activator.SetActive(false);
            Wake(id, false);
            Host.Frames(30);
            Wake(id);
            activator.SetActive(true);
            Host.Frames(6);
            Assert.Equal(1, right.childCount);
            Assert.False(((Image)popup.Get("_imageBackground")).enabled);
        }

        [Fact]
        public void AdminSendsTheCustomCardsAndQuestionAsTheActivitySettings()
        {
            const int id = 29;
            FlipchartCustomViewSettings item = null;
            Host.Build(() =>
            {
                item = World.Add<FlipchartCustomViewSettings>();
                var go = item.gameObject;
                var colors = World.Add<ColorSelectorItem>(go).Set("_result", World.Add<Image>(go));
                foreach (var channel in new[] { "Red", "Green", "Blue", "Alpha" })
                    colors.Set("_slider" + channel, World.Add<Slider>(go)).Set("_text" + channel, World.Add<Text>(go));
                var sides = World.Add<TMP_Dropdown>(go);
                sides.AddOptions(new List<string> { "Left", "Right" });
                item.Set("_textName", Text(go)).Set("_buttonSend", World.Add<Button>(go)).Set("_buttonClose", World.Add<Button>(go)).Set("_buttonBackground", World.Add<Button>(go))
                    .Set("_textOptionalQuestion", World.Add<TMP_InputField>(go)).Set("_dropdownListOfCards", World.Add<TMP_Dropdown>(go))
                    .Set("_buttonAddNewCard", World.Add<Button>(go)).Set("_buttonDeleteSelectedCard", World.Add<Button>(go)).Set("_selectedCardEditingElements", Child(go))
                    .Set("_textSelectedCardContent", World.Add<TMP_InputField>(go)).Set("_colorSelectorItem", colors).Set("_dropdownInitialPosition", sides);
            });
            item.Init(id);
            Host.Frame();
            var sent = 0;
            item.OnSendingSuccess += () => sent++;

            ((TMP_InputField)item.Get("_textOptionalQuestion")).text = "Sort the risks";
            ((Button)item.Get("_buttonAddNewCard")).Click();
            ((TMP_InputField)item.Get("_textSelectedCardContent")).text = "Late delivery";
            ((TMP_Dropdown)item.Get("_dropdownInitialPosition")).value = 1;
            ((Button)item.Get("_buttonSend")).Click();
            Host.Frames(3);

            FlipchartCustomViewSettingsData stored = null;
            ServerService.RequestActivity<FlipchartCustomViewSettingsData>(77, id, 1, d => stored = d);
            Host.Frames(3);
            Assert.Equal(1, sent);
            Assert.Equal("Sort the risks", stored.CustomQuestionLocalizationKey);
            Assert.Equal(new[] { "Late delivery" }, stored.CardsLocalizationIds);
            Assert.Equal(new[] { FlipchartCard.Position.Right }, stored.InitialPositions);
            Assert.Equal(new[] { Color.white }, stored.CardsColorsParsed);
        }
    }
}
