/*
 * Covers the flipchart team board. A member of the red team standing in the hall sorts cards and
 * sends them, and the results are read back through FlipchartResultsModel. The admin's settings
 * panel sends custom cards and a question, and they are read back from the server. A member who
 * arrives while the gameplay screen is still hidden gets the board once that screen shows. Team
 * membership is the role bit that ChangeMyRoles sets, and NavigationTests.BuildRoomsAndCharacter
 * places the character in room 1 before the activity wakes.
 */
using System.Linq;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Flipchart.Components;
using SelviVio.Activities.Modules.Flipchart.Model;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Player;
using SelviVio.Tests.AppGame;
using SelviVio.Tests.Core;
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
        private const int Id = Scenes.FlipchartId;
        private const int Team = Scenes.RedTeamRole;

        public FlipchartTests() => Start();

        public void Dispose() => Stop();

        /// <summary>A place in room 1, the hall, where the flipchart stands.</summary>
        private static readonly Vector3 Hall = new Vector3(-15, 0, 0);

        /// <summary>
        /// GetResults answers through a callback, so the result stays null until the three frames
        /// have let it arrive.
        /// </summary>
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
            Build(() => Scenes.Flipchart(null, null));
            var popup = Object.FindObjectOfType<FlipchartEditingPopupSubview>(true);
            NavigationTests.BuildRoomsAndCharacter(1, Hall);
            Wake(Id);

            // BitMaskUtil.Add(0, Team) gives a mask that holds the red-team role and no other.
            ChangeMyRoles(BitMaskUtil.Add(0, Team));
            Host.Frames(6);
            Assert.Equal("Sort them", popup.Field<TMP_Text>("_textQuestion").text);
            var right = popup.Field<RectTransform>("_transformRightZone");
            var cards = popup.GetComponentsInChildren<FlipchartCard>();
            // At first only the third card sits in the right zone.
            Assert.Equal(new[] { false, false, true }, cards.Select(c => c.transform.parent == right));
            // Clicking the first card moves it to the right zone, which is why the sent results
            // read true, false, true.
            cards[0].GetComponent<Button>().Click();
            popup.Click("_buttonNextBackground");
            popup.Click("_buttonSend");
            Host.Frames(3);
            var saved = SavedResults();
            Assert.Equal(new[] { true, false, true }, saved.CardsResults);
            Assert.Equal(0, saved.BackgroundSpriteIndex);

            // I leave the team and join it again: the board comes back as sent.
            ChangeMyRoles(0);
            ChangeMyRoles(BitMaskUtil.Add(0, Team));
            Host.Frames(6);
            // Two cards in the right zone and a shown background mean the board was restored as it
            // was sent, not as it first stood.
            Assert.Equal(2, right.childCount);
            Assert.True(popup.Field<Image>("_imageBackground").enabled);

            ChangeMyRoles(0);
            Wake(Id, false);
            // The activity sleeps for thirty frames before it wakes again as a new run.
            Host.Frames(30);
            Wake(Id);
            ChangeMyRoles(BitMaskUtil.Add(0, Team));
            Host.Frames(6);
            // In the new run the board is back to its start: one card on the right and no
            // background.
            Assert.Equal(1, right.childCount);
            Assert.False(popup.Field<Image>("_imageBackground").enabled);
        }

        [Fact]
        public void AdminSendsTheCustomCardsAndQuestionAsTheActivitySettings()
        {
            Build(() => Scenes.Flipchart(null, null));
            // The admin's activities list opens the flipchart's settings panel.
            var item = Build(() => Object.Instantiate(ActivitiesSettingsModel.GetSettingsPrefab(Id)).GetComponent<FlipchartCustomViewSettings>());
            // Init loads the panel for this activity; the card text field stays hidden until a
            // card is added or selected.
            item.Init(Id);
            Host.Frame();
            var sent = 0;
            item.OnSendingSuccess += () => sent++;
            var cardText = item.Field<TMP_InputField>("_textSelectedCardContent");
            Assert.False(cardText.gameObject.activeInHierarchy);

            item.Field<TMP_InputField>("_textOptionalQuestion").text = "Sort the risks";
            item.Click("_buttonAddNewCard");
            Assert.True(cardText.gameObject.activeInHierarchy);
            item.Field<TMP_InputField>("_textSelectedCardContent").text = "Late delivery";
            // Dropdown value 1 is stored as Position.Right, as the InitialPositions check below
            // shows.
            item.Field<TMP_Dropdown>("_dropdownInitialPosition").value = 1;
            item.Click("_buttonSend");
            Host.Frames(3);

            FlipchartCustomViewSettingsData stored = null;
            // Data id 1 is the id under which the panel's send stored the settings.
            ServerService.RequestActivity<FlipchartCustomViewSettingsData>(EventId, Id, 1, d => stored = d);
            Host.Frames(3);
            Assert.Equal(1, sent);
            Assert.Equal("Sort the risks", stored.CustomQuestionLocalizationKey);
            Assert.Equal(new[] { "Late delivery" }, stored.CardsLocalizationIds);
            Assert.Equal(new[] { FlipchartCard.Position.Right }, stored.InitialPositions);
            // With no colour chosen, the card's colour is stored as white.
            Assert.Equal(new[] { Color.white }, stored.CardsColorsParsed);

            // After a run the panel shows what was sent.
            Wake(Id);
            Wake(Id, false);
            // Calling Init again makes the panel load the settings that were sent.
            item.Init(Id);
            Assert.Equal("Sort the risks", item.Field<TMP_InputField>("_textOptionalQuestion").text);
            // Its one card is selected for editing and deleting.
            Assert.True(item.Field<GameObject>("_selectedCardEditingElements").activeSelf);
            Assert.Equal("Late delivery", cardText.text);
            item.Click("_buttonDeleteSelectedCard");
            // Deleting the only card leaves the list of cards empty.
            Assert.Empty(item.Field<TMP_Dropdown>("_dropdownListOfCards").options);
        }

        [Fact]
        public void ARedTeamMemberWhoArrivesWhileItRunsSeesTheBoardOnceTheHudWakes()
        {
            // The gameplay screen, with the HUD under it, waits hidden behind the connecting screen.
            var gameplay = Build(() => new GameObject("GameplayScreen"));
            // The gameplay screen is the Flipchart scene's parent, so the board's HUD stays
            // inactive until this object is shown.
            gameplay.SetActive(false);
            Build(() => Scenes.Flipchart(null, gameplay.transform));
            // The character starts at x = 100, away from the hall, so the board can only open
            // after the position tracked below.
            NavigationTests.BuildRoomsAndCharacter(1, new Vector3(100, 0, 0));
            Wake(Id);
            ChangeMyRoles(BitMaskUtil.Add(0, Team));

            // As the connecting screen hands over: the start room is tracked, then the gameplay screen shows.
            Assert.Empty(GameScene.Errors(() =>
            {
                NavigationModule.TrackPositionOnce(Hall);
                gameplay.SetActive(true);
                Host.Frames(6);
            }));
            // Without the includeInactive flag, FindObjectOfType finds only an active popup, so
            // this line also checks that the board is open.
            Assert.Equal("Sort them", Object.FindObjectOfType<FlipchartEditingPopupSubview>().Field<TMP_Text>("_textQuestion").text);
        }
    }
}
