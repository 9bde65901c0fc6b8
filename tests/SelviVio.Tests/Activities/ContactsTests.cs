using SelviVio.Player;
using System.Collections.Generic;
using System.IO;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using SelviVio.Activities.Modules.Contacts.Components.Items;
using SelviVio.Activities.Modules.Contacts.Entities;
using SelviVio.Activities.Modules.Contacts.Model;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Activities.Modules.Contacts.Subviews;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Modules.PhotoRecording;
using SelviVio.Tests.Chat;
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

        private static CardItem Design(int width) => Prefab<CardItem>(c =>
        {
            c.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(width, 10);
            c.Set("_texts", new List<TMP_Text> { Text(c.gameObject) }).Set("_textName", Text(c.gameObject)).Set("_recordTextureSize", new Vector2Int(width, 10))
                .Set("_loadingHelper", World.Add<LoadingHelperUi>(c.gameObject).Set("_gameObjectPhoto", Child(c.gameObject)));
        });

        private static RectTransform Frame(GameObject parent)
        {
            var frame = World.Add<RectTransform>(parent);
            frame.sizeDelta = new Vector2(40, 40);
            return frame;
        }

        [Fact]
        public void ChosenCardGoesToTheOtherUserAndAReceivedCardIsSavedAsAnImage()
        {
            const int id = 21;
            var ann = new OtherChatUser(2);
            BusinessCardTopSubview editor = null;
            CardsContainerItem photographed = null;
            Activity<BusinessCardActivity>(id, a =>
            {
                var canvas = World.Add<Canvas>(a.gameObject);
                photographed = World.Add<CardsContainerItem>(canvas.gameObject).Set("_transformContainer", Frame(canvas.gameObject));
                canvas.gameObject.SetActive(false);
                a.Set("_cardItemPrefabs", new List<CardItem> { Design(20), Design(30) }).Set("_canvasCard", canvas).Set("_cardsContainer", photographed);
                var camera = World.Add<CameraHolder>();
                camera._data = new CameraData { _cameraKind = CameraKind.BlackWhite, _camera = camera.GetComponent<Camera>() };
                var hud = World.Add<CardsHudSubview>();
                editor = World.Add<BusinessCardTopSubview>(hud.gameObject);
                var go = editor.gameObject;
                editor.Set("_buttonBack", World.Add<Button>(go)).Set("_buttonNextCard", World.Add<Button>(go)).Set("_buttonPrevCard", World.Add<Button>(go))
                    .Set("_buttonSend", World.Add<Button>(go)).Set("_transformContainer", Frame(go)).Set("_inputFields", new List<TMP_InputField> { World.Add<TMP_InputField>(go) });
                hud.Set("_cardSubviews", new List<BaseCardTopSubview> { editor });
            });
            Wake(id);

            CardsModel.DispatchWantStartPreparing<BusinessCardData>(2);
            var previous = (Button)editor.Get("_buttonPrevCard");
            if (previous.interactable)
                previous.Click();
            ((Button)editor.Get("_buttonNextCard")).Click();
            ((List<TMP_InputField>)editor.Get("_inputFields"))[0].text = "Sales lead";
            ((Button)editor.Get("_buttonSend")).Click();
            ann.Exchange();
            var sent = ann.Last<BusinessCardData>();
            Assert.Equal(1, sent.CardIndex);
            Assert.Equal(new[] { "Sales lead" }, sent.StringArray);
            Assert.False(editor.gameObject.activeSelf);

            ((Button)BasicPopups.Message.Get("_buttonOk")).Click();
            ann.SendTo(Me, new BusinessCardData { SenderUserId = 2, CardIndex = 1, StringArray = new[] { "Hi" }, BadgeData = new BadgeData { UserId = 2, Version = 1, Name = "Ann Lee" } });
            Assert.True(Host.FramesUntil(() => BasicPopups.Confirm.gameObject.activeSelf, 90));
            ((Button)BasicPopups.Confirm.Get("_buttonYes")).Click();
            Assert.True(Host.FramesUntil(() => BasicPopups.Message.gameObject.activeSelf, 90));
            var image = new Texture2D(1, 1);
            Assert.True(image.LoadImage(File.ReadAllBytes(PhotoRecordingModule.LastSavedPath)));
            File.Delete(PhotoRecordingModule.LastSavedPath);
            Assert.Equal(30, image.width);
        }
    }
}
