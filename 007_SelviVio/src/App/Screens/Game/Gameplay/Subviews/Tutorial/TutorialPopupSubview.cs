/*
 * Runs a popup that walks the user through the pages held by TutorialModel, with close, previous,
 * next and a large next button. Enabling the popup subscribes the buttons and resets the model's
 * page before drawing it. Disabling unsubscribes them and hides the page on screen.
 * TutorialModel.OnWantShowPage stays subscribed from Start until OnDestroy, so the model can
 * request a redraw even while the popup is disabled.
 */
using SelviVio.App.Constants;
using SelviVio.App.Model.Tutorial;
using SelviVio.App.Model.Tutorial.Interfaces;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Tutorial
{
    public sealed class TutorialPopupSubview : BasePopupSubview
    {
        [SerializeField]
        private Button _buttonClose;

        [SerializeField]
        private Button _buttonNext;

        [SerializeField]
        private Button _buttonPrev;

        [SerializeField]
        private Button _buttonNextBig;

        [SerializeField]
        private BaseTextLocalizer _textStep;

        /// <summary>
        /// Kept apart from TutorialModel.CurrentPage so the previously shown page can still be
        /// hidden after the model has moved to another index.
        /// </summary>
        private ITutorialPage _currentShownPage;


        protected override void OnEnable()
        {
            base.OnEnable();

            AddHandlers();
            ResetAndShowCurrentPage();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            RemoveHandlers();
            HideCurrentShownPage();
        }

        /// <summary>
        /// Start runs after the first OnEnable, so on first activation the page is reset and shown
        /// twice; ShowCurrentPage hides the earlier page first, so only one stays active.
        /// </summary>
        private void Start()
        {
            TutorialModel.OnWantShowPage += ShowCurrentPage;

            ResetAndShowCurrentPage();
        }

        private void OnDestroy()
        {
            TutorialModel.OnWantShowPage -= ShowCurrentPage;
        }


        private void AddHandlers()
        {
            _buttonClose.onClick.AddListener(Hide);
            _buttonNext.onClick.AddListener(GoNext);
            _buttonNextBig.onClick.AddListener(GoNext);
            _buttonPrev.onClick.AddListener(GoPrev);
        }

        private void RemoveHandlers()
        {
            _buttonClose.onClick.RemoveListener(Hide);
            _buttonNext.onClick.RemoveListener(GoNext);
            _buttonNextBig.onClick.RemoveListener(GoNext);
            _buttonPrev.onClick.RemoveListener(GoPrev);
        }

        /// <summary>
        /// On the last page the next buttons close the popup instead of advancing. ShowCurrentPage
        /// hides only the small next button there, so the big one stays visible as the way to
        /// finish.
        /// </summary>
        private void GoNext()
        {
            if (TutorialModel.CanGoNext)
            {
                TutorialModel.GoNextPage();
                ShowCurrentPage();
            }
            else
            {
                Hide();
            }
        }

        private void GoPrev()
        {
            if (TutorialModel.CanGoPrev)
            {
                TutorialModel.GoPrevPage();
                ShowCurrentPage();
            }
            else
            {
                Hide();
            }
        }

        private void ShowCurrentPage()
        {
            HideCurrentShownPage();

            _buttonNext.gameObject.SetActive(TutorialModel.CanGoNext);
            _buttonPrev.gameObject.SetActive(TutorialModel.CanGoPrev);
            
            // Indices are zero-based, so the step text gets 1-based numbers: CurrentIndex 0 with
            // MaxIndex 2 shows step 1 of 3.
            _textStep.ChangeId("ttrl.Step0of1", TutorialModel.CurrentIndex + 1, TutorialModel.MaxIndex + 1);

            _currentShownPage = TutorialModel.CurrentPage;
            _currentShownPage?.Show();
        }

        private void HideCurrentShownPage()
        {
            _currentShownPage?.Hide();
        }

        private void ResetAndShowCurrentPage()
        {
            TutorialModel.ResetPage();
            ShowCurrentPage();
        }
    }
}
