/*
 * Tests the card exchange of the cards scene: each test builds that scene next to a
 * black-and-white camera, wakes one cards activity with ActivityScene.Wake, and then either sends
 * a card from the editor subview or receives one from another user. A received card is accepted
 * through SavedCardWidth, which answers the confirm popup, loads the picture that
 * PhotoRecordingModule saved, deletes the file and returns its width. The constructor and Dispose
 * run Start and Stop, so each test begins without user, chat, Firestore or activity data from the
 * one before.
 */
using System.Collections.Generic;
using System.IO;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using SelviVio.Activities.Modules.Contacts.Components.Items;
using SelviVio.Activities.Modules.Contacts.Model;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Activities.Modules.Contacts.Subviews;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.PhotoRecording;
using SelviVio.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class ContactsTests : System.IDisposable
    {
        public ContactsTests() => Start();

        public void Dispose() => Stop();

        [Fact]
        public void ChosenCardGoesToTheOtherUserAndAReceivedCardIsSavedAsAnImage()
        {
            var ann = new OtherChatUser(2);
            var cards = Build(() =>
            {
                // The game scene's black-and-white camera, which photographs a received card.
                var camera = World.Add<CameraHolder>();
                camera._data = new CameraData { _cameraKind = CameraKind.BlackWhite, _camera = camera.gameObject.AddComponent<Camera>() };
                return Scenes.Cards(null, null);
            });
            var editor = Object.FindObjectOfType<BusinessCardTopSubview>(true);
            Wake(Scenes.BusinessCardsId);

            // What the card button of Ann's panel does.
            CardsModel.DispatchWantStartPreparing<BusinessCardData>(2);
            var previous = editor.Field<Button>("_buttonPrevCard");
            // The previous button is clicked only when it can be, so the editor goes back to its
            // first card; the one next click that follows then lands on card index 1, which the
            // sent CardIndex is checked against.
            if (previous.interactable)
                previous.Click();
            editor.Click("_buttonNextCard");
            editor.Field<List<TMP_InputField>>("_inputFields")[0].text = "Sales lead";
            editor.Click("_buttonSend");
            // Ann's client takes in what was published before Last reads the card she received.
            ann.Exchange();
            var sent = ann.Last<BusinessCardData>();
            Assert.Equal(1, sent.CardIndex);
            Assert.Equal(new[] { "Sales lead" }, sent.StringArray);
            // Sending closes the editor.
            Assert.False(editor.gameObject.activeSelf);

            // Closes the message popup left by the send, so that SavedCardWidth's wait for the
            // Message popup can only be met by the one that follows the save.
            BasicPopups.Message.Click("_buttonOk");
            ann.SendTo(Me, new BusinessCardData { SenderUserId = 2, CardIndex = 1, StringArray = new[] { "Hi" }, BadgeData = new BadgeData { UserId = 2, Version = 1, Name = "Ann Lee" } });
            // The saved picture is as wide as the texture that the card item prefab at the
            // received CardIndex, 1, reports for recording.
            Assert.Equal(cards.Field<List<CardItem>>("_cardItemPrefabs")[1].GetTextureSizeForRecord().x, SavedCardWidth());
        }

        [Fact]
        public void AGreetingCardFromAnotherAttendeeIsOfferedAndSavedInItsDesign()
        {
            Build(() =>
            {
                var camera = World.Add<CameraHolder>();
                camera._data = new CameraData { _cameraKind = CameraKind.BlackWhite, _camera = camera.gameObject.AddComponent<Camera>() };
                return Scenes.Cards(null, null);
            });
            Wake(Scenes.GreetingCardsId);
            var bo = new OtherAttendee(3);
            bo.Ping("Bo Park");

            bo.Card<GreetingCardData>(Me, "Happy day");
            // A greeting card from the attendee is saved at a fixed width of 300.
            Assert.Equal(300, SavedCardWidth());
        }

        /// <summary>Yes to the received card's question, then the width of the picture saved of it.</summary>
        private static int SavedCardWidth()
        {
            // Each wait lasts at most 90 frames, and the Assert fails the test if the popup hasn't
            // shown by then.
            Assert.True(Host.FramesUntil(() => BasicPopups.Confirm.gameObject.activeSelf, 90));
            BasicPopups.Confirm.Click("_buttonYes");
            Assert.True(Host.FramesUntil(() => BasicPopups.Message.gameObject.activeSelf, 90));
            // LoadImage resizes the 1x1 texture to the saved file's own size, so its width is the
            // saved picture's width; the file is deleted afterwards so saved pictures don't pile
            // up across runs.
            var image = new Texture2D(1, 1);
            Assert.True(image.LoadImage(File.ReadAllBytes(PhotoRecordingModule.LastSavedPath)));
            File.Delete(PhotoRecordingModule.LastSavedPath);
            return image.width;
        }
    }
}
