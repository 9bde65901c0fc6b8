/*
 * An editor panel where the current user composes a card of type T for another player. StartWith
 * records the recipient and activates the panel, and enabling shows a starting card and hooks up
 * the buttons and input fields. Each edit copies all field texts into the static Data and redraws
 * the shown card. Card instances come from the registered ICardsProvider, are created on first use
 * per index and are destroyed on disable. Send stores the shown index, sends Data privately
 * through ChatService and closes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Modules.Contacts.Components.Items;
using SelviVio.Activities.Modules.Contacts.Model;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Activities.Modules.Contacts.Model.Interfaces;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization;
using SelviVio.Core.Modules.PhotoRecording;
using SelviVio.Core.Services.Chat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Contacts.Subviews {
    public abstract class BaseCardTopSubview<T> : BaseCardTopSubview where T : BaseCardData, new() {

        //
        // PROTECTED
        // 

        protected abstract string SentLocalizationId { get; }

        //
        // PRIVATE
        // 

        private static T Data { get; } = new T();
        private static ICardsProvider CardsProvider => CardsModel.GetCardsProvider<T>();
        /// <summary>
        /// The previous and next buttons are shown only when the provider has more than one card
        /// prefab.
        /// </summary>
        private static bool HasCardsChoice => CardsProvider.CardsCount > 1;

        private int CurrentCardIndex { get; set; }
        private CardItem CurrentCardItem { get; set; }
        private int UserId { get; set; }
        
        /// <summary>
        /// Caches instantiated cards by index, so flipping back reuses an instance. _cards holds
        /// the same instances so RemoveCards can destroy them.
        /// </summary>
        private readonly Dictionary<int, CardItem> _cardByIndex = new Dictionary<int, CardItem>();
        private readonly List<CardItem> _cards = new List<CardItem>();
        
        /// <summary>
        /// The input fields map in order to Data.StringArray entries, which CardItem copies into
        /// its own text fields by position.
        /// </summary>
        [SerializeField]
        private List<TMP_InputField> _inputFields = new List<TMP_InputField>();
        /// <summary>
        /// Localization ids of the default texts for the input fields at the same positions; null
        /// or empty entries leave a field unchanged.
        /// </summary>
        [SerializeField]
        private List<string> _valuesIdsDefault = new List<string>();

        //
        // PUBLIC
        // 

        public override void StartWith(int userId) {
            // The recipient and sender are set before activation, because activation runs
            // OnEnable, which renders the first card from Data. Data is static per T, so its texts
            // persist between openings.
            UserId = userId;
            Data.SenderUserId = UsersModel.CurrentUserId;
            gameObject.SetActive(true);
        }

        public override Type GetCardDataType() {
            return typeof(T);
        }

        //
        // PROTECTED
        // 
        
        protected override void Awake() {
            base.Awake();
            InitDefaultInputs();
        }

        protected override void OnEnable() {
            base.OnEnable();
            ShowStartCard();
            AddHandlers();
        }

        protected override void OnDisable() {
            base.OnDisable();
            RemoveHandlers();
            // Every card created while the panel was open is destroyed, so the next opening
            // instantiates fresh ones.
            RemoveCards();
        }

        //
        // PRIVATE
        // 

        private void InitDefaultInputs() {
            if (_inputFieldEmail != null) {
                _inputFieldEmail.text = SharedModel.StartEventData._userEmail;
            }

            if (_inputFieldNameOverridden != null) {
                _inputFieldNameOverridden.text = UsersModel.CurrentBadge.Name;
            }

            // Default ids are applied only up to the number of input fields; for example, 4 ids
            // and 3 fields fill fields 0 to 2.
            for (int i = 0; i < _valuesIdsDefault.Count; i++) {
                if (i >= _inputFields.Count) {
                    break;
                }

                if ((_valuesIdsDefault[i]?.Length ?? 0) > 0) {
                    _inputFields[i].text = LocalizationModule.GetLocalizationFor(_valuesIdsDefault[i]);
                }
            }
        }
        
        private void ShowStartCard() {
            // Unity's integer Random.Range excludes the upper bound, so any valid prefab index can
            // be chosen. A single prefab always starts at 0.
            ChangeCard(HasCardsChoice ? UnityEngine.Random.Range(0, CardsProvider.CardsCount) : 0);
        }

        private void AddHandlers() {
            _buttonBack.onClick.AddListener(Hide);
            _buttonNextCard.onClick.AddListener(NextCardClickHandler);
            _buttonPrevCard.onClick.AddListener(PrevCardClickHandler);
            _buttonSend.onClick.AddListener(SendClickHandler);
            _inputFields.ForEach(i => i.onValueChanged.AddListener(InputHandler));
        }

        private void RemoveHandlers() {
            _buttonBack.onClick.RemoveListener(Hide);
            _buttonNextCard.onClick.RemoveListener(NextCardClickHandler);
            _buttonPrevCard.onClick.RemoveListener(PrevCardClickHandler);
            _buttonSend.onClick.RemoveListener(SendClickHandler);
            _inputFields.ForEach(i => i.onValueChanged.RemoveListener(InputHandler));
        }

        private void NextCardClickHandler() {
            // There is no wrapping here. UpdatePrevNextButtonStates disables the button at either
            // end, which keeps the index within 0 to CardsCount-1.
            ChangeCard(CurrentCardIndex + 1);
        }

        private void PrevCardClickHandler() {
            ChangeCard(CurrentCardIndex - 1);
        }
        
        private void InputHandler(string value) {
            // Rebuilds the whole array from all fields on any change and ignores the value
            // argument, so after an edit Data holds every field's text.
            Data.StringArray = _inputFields.Select(i => i.text).ToArray();
            CurrentCardItem.SetData(Data);
        }

        private void SendClickHandler() {
            SendCard();
            Hide();
        }

        private void ChangeCard(int index) {
            HideCurrentCard();
            ShowCard(index);
            UpdatePrevNextButtonStates();
        }

        private void HideCurrentCard() {
            if (CurrentCardItem != null) {
                CurrentCardItem.gameObject.SetActive(false);
            }
        }

        private void ShowCard(int index) {
            // The first visit to an index instantiates the provider's prefab for it under the
            // container.
            if (!_cardByIndex.ContainsKey(index)) {
                _cardByIndex[index] = Instantiate(CardsProvider.GetCardPrefab(index), _transformContainer);
                _cards.Add(_cardByIndex[index]);
            }
            
            CurrentCardIndex = index;
            CurrentCardItem = _cardByIndex[index];
            // Data is applied again on every switch, so a reused card shows texts typed while
            // another card was shown.
            CurrentCardItem.SetData(Data);
            CurrentCardItem.gameObject.SetActive(true);
            CurrentCardItem.FitInParentByScale();
        }

        private void UpdatePrevNextButtonStates() {
            _buttonPrevCard.interactable = CurrentCardIndex > 0;
            // For example, with 3 cards at index 2, previous is interactable and next is not.
            _buttonNextCard.interactable = CurrentCardIndex < CardsProvider.CardsCount - 1;
            _buttonPrevCard.gameObject.SetActive(HasCardsChoice);
            _buttonNextCard.gameObject.SetActive(HasCardsChoice);
        }
        
        private void RemoveCards() {
            _cards.ForEach(c => Destroy(c.gameObject));
            _cards.Clear();
            _cardByIndex.Clear();
            CurrentCardItem = null;
        }

        private void SendCard() {
            // Stores the shown card's index, which the receiving activity uses to pick its prefab.
            Data.CardIndex = CurrentCardIndex;
            ChatService.SendHiddenPrivate(UserId, Data);
            Message.Show(SentLocalizationId, "cmn.Cool");
        }
        
        //
        // COMPONENT FIELDS
        // 
        
        [SerializeField]
        private Button _buttonBack;
        [SerializeField]
        private Button _buttonNextCard;
        [SerializeField]
        private Button _buttonPrevCard;
        [SerializeField]
        private Button _buttonSend;
        [SerializeField]
        private TMP_InputField _inputFieldEmail;
        [SerializeField]
        private TMP_InputField _inputFieldNameOverridden;
        [SerializeField]
        private Transform _transformContainer;
    }
    
    /// <summary>
    /// A non-generic base that lets CardsHudSubview hold editors of different card types, look them
    /// up by data type and start them for a user.
    /// </summary>
    public abstract class BaseCardTopSubview : BaseTopSubview {
        public abstract void StartWith(int userId);
        public abstract Type GetCardDataType();
    }
}
