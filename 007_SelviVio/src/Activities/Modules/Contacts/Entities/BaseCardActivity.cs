/*
 * Receives cards of type T sent by other players and offers to save them as photos. While running,
 * the activity registers as the CardsModel provider of T's card prefabs, queues incoming chat data
 * of type T from other senders, and runs a coroutine that shows one queued card per tick in a
 * confirmation popup. Accepting places the card in the container, records the card canvas through
 * the black-and-white camera and saves the image to the cards path.
 */
using System.Collections;
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Modules.Contacts.Components.Items;
using SelviVio.Activities.Modules.Contacts.Model;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Activities.Modules.Contacts.Model.Interfaces;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Constants;
using SelviVio.Core.Modules.PhotoRecording;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Contacts.Entities {
    public abstract class BaseCardActivity<T> : ActivityWithoutSettings, ICardsProvider where T : BaseCardData, new() {

        //
        // CONSTANTS
        //
        
        private const float DelayBeforeSave = 1f;
        private const float CoroutineInterval = 1.75f;

        //
        // PROTECTED
        // 

        protected abstract string ReceivedLocalizationId { get; }
        protected abstract string SavedLocalizationId { get; }

        //
        // PRIVATE
        // 

        private static Camera Camera => CamerasModule.GetCameraData(CameraKind.BlackWhite)._camera;
        /// <summary>
        /// The queue is static, so there is one queue per card type T, shared by every instance of
        /// that activity.
        /// </summary>
        private static readonly Queue<T> Cards = new Queue<T>();

        private Coroutine _processCardsCoroutine;
        
        [SerializeField]
        private List<CardItem> _cardItemPrefabs = new List<CardItem>();
        
        [SerializeField]
        private Canvas _canvasCard;
        [SerializeField]
        private CardsContainerItem _cardsContainer;
        
        protected override void StartActivityRunning() {
            base.StartActivityRunning();
            _processCardsCoroutine = StartCoroutine(ProcessCardsCoroutine());
            // Registering makes this instance the one CardsModel returns for T, replacing any
            // earlier provider.
            CardsModel.Register<T>(this);
            ChatService.DataEvents.AddHandler<T>(ContactsDataHandler);
        }

        protected override void FinishActivityRunning() {
            base.FinishActivityRunning();
            CoroutinesUtil.StopIfNotNull(ref _processCardsCoroutine, this);
            ChatService.DataEvents.RemoveHandler<T>(ContactsDataHandler);
        }

        private static void ContactsDataHandler(T data) {
            // Cards sent by the current user are ignored, so a player never receives their own
            // card.
            if (UsersModel.IsSenderCurrentUser(data)) {
                return;
            }
            
            Cards.Enqueue(data);
        }

        private void ProcessCard() {
            // The card leaves the queue before the popup opens, so declining drops it.
            T data = Cards.Dequeue();
            string senderName = UsersModel.GetBadge(data.SenderUserId).Name;
            
            Confirm.Show(ReceivedLocalizationId, () => {
                SaveCard(data);
            }, senderName);
        }

        private void SaveCard(T data) {
            // The card's index picks the prefab, and that prefab sets the capture texture size.
            CardItem cardItemPrefab = GetCardPrefabImpl(data.CardIndex);
            Vector2Int textureSize = cardItemPrefab.GetTextureSizeForRecord();   
            _cardsContainer.Set(cardItemPrefab, data);
            
            Loading.ShowMinimal(3);
            
            // Capture waits DelayBeforeSave seconds after the card is placed. The callback then
            // saves the photo and replaces the loading overlay with the saved message.
            PhotoRecordingModule.RecordPhoto(Camera, _canvasCard, textureSize, () => {
                PhotoRecordingModule.SaveRecordedPhoto(Paths.SelviVioCardsPath);
                
                Loading.Hide();
                Message.Show(SavedLocalizationId, "cmn.Cool");
            }, DelayBeforeSave);
        }

        CardItem ICardsProvider.GetCardPrefab(int index) {
            return GetCardPrefabImpl(index);
        }

        int ICardsProvider.CardsCount => _cardItemPrefabs.Count;

        private CardItem GetCardPrefabImpl(int index) {
            // Wraps the index into range; for example, with 3 prefabs, index 4 picks prefab 1.
            return _cardItemPrefabs[index % _cardItemPrefabs.Count];
        }
        
        //
        // COROUTINES
        // 

        private IEnumerator ProcessCardsCoroutine() {
            while (Cards != null) {
                // At most one card is handled per 1.75 second tick, and only while input is in HUD
                // or middle UI mode. Otherwise cards wait in the queue for a later tick.
                if (Cards.Count > 0 && InputModule.IsHudOrMiddleUiMode) {
                    ProcessCard();
                }
                
                yield return CoroutinesUtil.GetWaitForSeconds(CoroutineInterval);
            }
        }
    }
}
