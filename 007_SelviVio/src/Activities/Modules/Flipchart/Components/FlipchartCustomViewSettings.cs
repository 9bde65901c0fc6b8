/*
 * Edits the flipchart custom view settings for one activity. Init loads the stored question and
 * cards into a local card list and fills a dropdown with their texts. The add, delete, select and
 * field handlers keep that list, the dropdown and the editing controls in step through the shared
 * _cards and _selectedCard fields. Send writes the list back into the settings object and sends it
 * to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using Color = UnityEngine.Color;

namespace SelviVio.Activities.Modules.Flipchart.Components {
    public class FlipchartCustomViewSettings : BaseSettingsItem {
        [SerializeField] private TMPro.TMP_InputField _textOptionalQuestion;

        [SerializeField] private TMPro.TMP_Dropdown _dropdownListOfCards;
        [SerializeField] private UnityEngine.UI.Button _buttonAddNewCard;
        [SerializeField] private UnityEngine.UI.Button _buttonDeleteSelectedCard;

        [Space]
        [SerializeField] private GameObject _selectedCardEditingElements;
        [SerializeField] private TMPro.TMP_InputField _textSelectedCardContent;
        [SerializeField] private SelviVio.App.Screens.Game.Admin.Components.ColorSelectorItem _colorSelectorItem;
        [SerializeField] private TMPro.TMP_Dropdown _dropdownInitialPosition;

        /// <summary>
        /// Working copy of the cards. Its order is also the order of the dropdown options and of
        /// every list that Send writes.
        /// </summary>
        private List<Card> _cards = new List<Card>();
        /// <summary>
        /// The card shown in the editing controls. It is null after the dropdown is rebuilt, until
        /// SelectCard runs again.
        /// </summary>
        private Card _selectedCard;

        private void Start() {
            _buttonAddNewCard.onClick.AddListener(OnAddCardButtonClick);
            _dropdownListOfCards.onValueChanged.AddListener(SelectCard);
            _buttonDeleteSelectedCard.onClick.AddListener(OnDeleteSelectedCardButtonClick);
            // The content and position handlers ignore the passed value and read their controls
            // directly.
            _textSelectedCardContent.onValueChanged.AddListener(value => OnSelectedCardContentChanged());
            _colorSelectorItem.OnValueChanged += OnSelectedCardColorChanged;
            _dropdownInitialPosition.onValueChanged.AddListener(value => OnSelectedCardPositionChanged());
        }

        public override void Init(int activityId) {
            base.Init(activityId);
            if (ActivitiesSettingsModel.HasReceivedSettings(activityId)) {
                _cards.Clear();
                var settings = ActivitiesSettingsModel.GetSettings<FlipchartCustomViewSettingsData>(activityId);
                _textOptionalQuestion.text = settings.CustomQuestionLocalizationKey;

                // If CardsLocalizationIds is null, the lifted comparison with a null count is
                // false, so no card is added. Colours and positions are read at the same index, so
                // those lists must be at least as long.
                for (int i = 0; i < settings.CardsLocalizationIds?.Count; ++i) {
                    _cards.Add(new Card {
                        Content = settings.CardsLocalizationIds[i],
                        Color = settings.CardsColorsParsed[i],
                        Position = settings.InitialPositions[i]
                    });
                }

                UpdateListOfCardDropdown();
            }
            
            // The editing controls stay hidden unless a card is selected below.
            // SetValueWithoutNotify keeps onValueChanged from calling SelectCard a second time.
            _selectedCardEditingElements.SetActive(false);
            if (_cards.Count > 0) {
                _dropdownListOfCards.SetValueWithoutNotify(0);
                SelectCard(0);
            }
        }
        
        protected override void Send(Action onSuccess) {
            var settings = ActivitiesSettingsModel.GetSettings<FlipchartCustomViewSettingsData>(ActivityId);
            settings.CustomQuestionLocalizationKey = _textOptionalQuestion.text;
            // All three lists are projected from the same card order, so index i describes one
            // card. The CardsColorsParsed setter turns the colours into strings.
            settings.CardsLocalizationIds = _cards.Select(c => c.Content).ToList();
            settings.CardsColorsParsed = _cards.Select(c => c.Color).ToList();
            settings.InitialPositions = _cards.Select(c => c.Position).ToList();

            CommunicationSystem.SendServerActivity(settings, onSuccess);
        }

        private void OnAddCardButtonClick() {
            _cards.Add(new Card {
                Content = "New Unnamed Card",
                Color = Color.white,
                Position = FlipchartCard.Position.Left
            });
            UpdateListOfCardDropdown();
            // The new card is the last one, so the last index selects it.
            _dropdownListOfCards.SetValueWithoutNotify(_cards.Count - 1);
            SelectCard(_cards.Count - 1);
        }

        private void OnDeleteSelectedCardButtonClick() {
            if (_selectedCard != null) {
                _cards.Remove(_selectedCard);
                UpdateListOfCardDropdown();
                // After a removal the first remaining card is selected. If none are left, the
                // controls stay hidden because UpdateListOfCardDropdown hid them.
                if (_cards.Count > 0) {
                    _dropdownListOfCards.SetValueWithoutNotify(0);
                    SelectCard(0);
                }
            }
        }

        private void UpdateListOfCardDropdown() {
            // Rebuilding the options drops the selection, so each caller that wants a card shown
            // calls SelectCard afterwards.
            _selectedCardEditingElements.SetActive(false);
            _selectedCard = null;
            _dropdownListOfCards.ClearOptions();
            _dropdownListOfCards.AddOptions(_cards.Select(c => c.Content).ToList());
        }

        private void SelectCard(int index) {
            _selectedCard = _cards[index];
            _selectedCardEditingElements.SetActive(true);
            // Setting the text and dropdown value here can raise the controls' change events.
            // Those events only write the same values back into _selectedCard.
            _textSelectedCardContent.text = _selectedCard.Content;
            _dropdownInitialPosition.value = _selectedCard.Position == FlipchartCard.Position.Left ? 0 : 1;
            _colorSelectorItem.Color = _selectedCard.Color;
        }

        private void OnSelectedCardContentChanged() {
            _selectedCard.Content = _textSelectedCardContent.text;
            // The option index equals the card's index in _cards. RefreshShownValue redraws the
            // caption so a renamed shown card updates at once.
            _dropdownListOfCards.options[_cards.IndexOf(_selectedCard)].text = _selectedCard.Content;
            _dropdownListOfCards.RefreshShownValue();
        }

        private void OnSelectedCardColorChanged() {
            _selectedCard.Color = _colorSelectorItem.Color;
        }

        private void OnSelectedCardPositionChanged() {
            _selectedCard.Position = _dropdownInitialPosition.value == 0
                ? FlipchartCard.Position.Left
                : FlipchartCard.Position.Right;
        }

        private class Card {
            public string Content { get; set; }
            public Color Color { get; set; }
            public FlipchartCard.Position Position { get; set; }
        }
    }
}
