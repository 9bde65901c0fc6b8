using System.Collections.Generic;
using SelviVio.Activities.Modules.Flipchart.Entities;
using SelviVio.Activities.Modules.Flipchart.Model;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Users;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Activities.Modules.Flipchart.Components {
    /// <summary>
    /// The team's board: the question, a background and copies of the flip chart's cards in a left
    /// and a right zone. The team leader moves cards between the zones by clicking them, changes the
    /// background and sends the board as the team's results; the others see the last board sent in
    /// this run.
    /// </summary>
    public class FlipchartEditingPopupSubview : BasePopupSubview {
        [SerializeField] private TMP_Text _textQuestion;
        [SerializeField] private Image _imageBackground;
        [SerializeField] private Button _buttonNextBackground;
        [SerializeField] private Button _buttonSend;
        [SerializeField] private RectTransform _transformLeftZone;
        [SerializeField] private RectTransform _transformRightZone;

        /// <summary>
        /// Left cards first, then right ones; a card's index here is its index in the results.
        /// </summary>
        private readonly List<FlipchartCard> _cards = new List<FlipchartCard>();
        private int _activityId;
        private int _teamRoleId;
        private Sprite[] _spritesBackgrounds;
        private int _backgroundIndex = -1;

        protected override void Awake() {
            base.Awake();
            _buttonNextBackground.onClick.AddListener(NextBackgroundClickHandler);
            _buttonSend.onClick.AddListener(SendClickHandler);
        }

        public void Initialize(int activityId, FlipchartBaseSettingsData settings, int teamRoleId, FlipchartCard[] leftCards,
            FlipchartCard[] rightCards, string question, Sprite[] spritesBackgrounds, bool needToReset) {
            _activityId = activityId;
            _teamRoleId = teamRoleId;
            _spritesBackgrounds = spritesBackgrounds;
            _textQuestion.text = question;

            bool canEdit = UsersModel.HasCurrentPlayerRole(settings.LeaderRoleId);
            _buttonNextBackground.interactable = canEdit;
            _buttonSend.gameObject.SetActive(canEdit);

            CreateCards(leftCards, rightCards, canEdit);
            ChangeBackground(-1);

            // After a reset the board starts from the flip chart's own layout; otherwise the board
            // already sent in this run is shown.
            if (!needToReset) {
                FlipchartResultsModel.GetResults(teamRoleId, ApplyResultsIfOfThisRun);
            }
        }

        private void CreateCards(FlipchartCard[] leftCards, FlipchartCard[] rightCards, bool canEdit) {
            _cards.ForEach(c => Destroy(c.gameObject));
            _cards.Clear();

            foreach (FlipchartCard card in leftCards) {
                _cards.Add(Instantiate(card, _transformLeftZone));
            }

            foreach (FlipchartCard card in rightCards) {
                _cards.Add(Instantiate(card, _transformRightZone));
            }

            if (canEdit) {
                _cards.ForEach(c => c.GetComponent<Button>().onClick.AddListener(() => MoveToOtherZone(c)));
            }
        }

        private void ApplyResultsIfOfThisRun(FlipchartResultsData data) {
            if (data == null || data.ActivityStartId != FlipchartActivity.GetActivityStartId(_activityId)) {
                return;
            }

            for (int i = 0; i < data.IndexesOfUserCards.Count; ++i) {
                Transform card = _cards[data.IndexesOfUserCards[i]].transform;

                card.SetParent(data.CardsResults[i] ? _transformRightZone : _transformLeftZone, false);
                card.localPosition = new Vector3(data.CardsPositionsX[i], data.CardsPositionsY[i]);
            }

            ChangeBackground(data.BackgroundSpriteIndex);
        }

        private void MoveToOtherZone(FlipchartCard card) {
            card.transform.SetParent(IsOnRight(card) ? _transformLeftZone : _transformRightZone, false);
        }

        private bool IsOnRight(FlipchartCard card) {
            return card.transform.parent == _transformRightZone;
        }

        /// <summary>
        /// -1 shows no background.
        /// </summary>
        private void ChangeBackground(int index) {
            _backgroundIndex = index;
            _imageBackground.enabled = index >= 0;
            _imageBackground.sprite = index >= 0 ? _spritesBackgrounds[index] : null;
        }

        /// <summary>
        /// Goes through the backgrounds and then back to none.
        /// </summary>
        private void NextBackgroundClickHandler() {
            ChangeBackground(_backgroundIndex + 1 < _spritesBackgrounds.Length ? _backgroundIndex + 1 : -1);
        }

        /// <summary>
        /// Each card goes into the results with its side (true for the right zone) and its place in
        /// that zone.
        /// </summary>
        private void SendClickHandler() {
            FlipchartResultsData data = new FlipchartResultsData { BackgroundSpriteIndex = _backgroundIndex };

            for (int i = 0; i < _cards.Count; ++i) {
                Vector3 position = _cards[i].transform.localPosition;

                data.IndexesOfUserCards.Add(i);
                data.CardsPositionsX.Add(position.x);
                data.CardsPositionsY.Add(position.y);
                data.CardsResults.Add(IsOnRight(_cards[i]));
            }

            FlipchartResultsModel.UpdateResults(_teamRoleId, _activityId, data);
        }
    }
}
