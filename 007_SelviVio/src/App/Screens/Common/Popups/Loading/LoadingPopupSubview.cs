/*
 * A loading popup that shows a localized message and, if given a progress source, a smoothed
 * percentage. It closes itself when a completion check returns true. Its state is static, so every
 * instance shares the current progress, callbacks and hide time, and each Show call resets it. The
 * overloads all lead to the full Show: one takes no progress source, one closes after a delay, and
 * ShowMinimal shows only the minimal layout. Each frame, Update first moves the shown progress and
 * then tests for completion. OnDisable runs the onHide callback that the last Show stored.
 */
using System;
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common.Components;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using PrinoNo.AssFramework.App;

namespace SelviVio.App.Screens.Common.Popups.Loading
{
    public class LoadingPopupSubview : BasePopupSubview
    {
        /// <summary>
        /// Floor for the displayed percent, so the text never reads 0 %. The timed Show also adds
        /// it to the helper's duration.
        /// </summary>
        private const int MinShownProgress = 1;

        /// <summary>
        /// Completion test used by the timed Show: it passes once game time reaches the static
        /// _timeToHide set there.
        /// </summary>
        private static readonly Func<bool> IsCompletedByTimeFunc = () => Time.time >= _timeToHide;

        private static Func<float> _getProgressFunc;
        private static Func<bool> _isCompletedFunc;
        private static Action _onHide;

        private static float _progressSpeed;
        private static float _realProgress;
        private static float _shownProgress;

        private static float _timeToHide;

        [SerializeField]
        private GameObject _container;

        [SerializeField]
        private GameObject _opaqueBackground;

        [SerializeField]
        private ProgressHelper _progressHelper;

        [SerializeField]
        private GameObject _quitSubview;

        [SerializeField]
        private BaseTextLocalizer _textContent;

        [SerializeField]
        private TMP_Text _textProgress;

        /// <summary>
        /// Time constant for easing the shown progress toward the real progress. A larger value
        /// gives slower and smoother catch-up.
        /// </summary>
        [SerializeField]
        private float _progressSmoothTime = 2f;


        /// <summary>
        /// Mode picks the layout. Full shows the opaque background, and shows the quit subview only
        /// while no GameApp exists. Transparent hides both of these. Minimal also hides the
        /// container. Without isCompletedFunc the popup stays open until Hide is called.
        /// </summary>
        public void Show(string localizationId,
                         Func<float> getProgressFunc,
                         Func<bool> isCompletedFunc = null,
                         Action onHide = null,
                         float waitingTime = 5f,
                         Mode mode = Mode.Full)
        {
            _opaqueBackground.SetActive(mode == Mode.Full);
            _quitSubview.SetActive(mode == Mode.Full && !BaseApp.Exists<GameApp>());
            _container.SetActive(mode != Mode.Minimal);

            // Clears the progress values left by the previous showing, so the bar does not start
            // from old numbers.
            _textProgress.text = string.Empty;
            _realProgress = 0f;
            _shownProgress = 0f;

            _progressHelper.SetDuration(waitingTime);
            _textContent.ChangeId(localizationId);
            _getProgressFunc = getProgressFunc;
            _isCompletedFunc = isCompletedFunc;
            _onHide = onHide;

            gameObject.SetActive(true);
        }

        /// <summary>
        /// No progress source and no completion check: the percent text stays empty, and the popup
        /// closes only through Hide.
        /// </summary>
        public void Show(string localizationId, float waitingTime = 5f, Mode mode = Mode.Full)
        {
            Show(localizationId, null, null, null, waitingTime, mode);
        }

        /// <summary>
        /// Timed variant: it closes after delayBeforeHide seconds of game time. For example,
        /// delayBeforeHide 3 at Time.time 10 gives _timeToHide 13 and a helper duration of 3 + 1 =
        /// 4.
        /// </summary>
        public void Show(string localizationId, float delayBeforeHide, Action onHide, Mode mode = Mode.Transparent)
        {
            _timeToHide = Time.time + delayBeforeHide;
            float progressHelperDuration = delayBeforeHide + MinShownProgress;
            Func<bool> isCompletedFunc = IsCompletedByTimeFunc;
            Show(localizationId, null, isCompletedFunc, onHide, progressHelperDuration, mode);
        }

        /// <summary>
        /// Shows an empty message in Minimal mode with no completion check, so the caller must call
        /// Hide.
        /// </summary>
        public void ShowMinimal(float progressHelperDuration = 3f)
        {
            Show(string.Empty, progressHelperDuration, Mode.Minimal);
        }

        public void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Progress moves before the completion check, so the frame that closes the popup still
        /// updates the text.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            UpdateProgressView();
            HideIfCompleted();
        }

        /// <summary>
        /// Hiding in any way runs the stored onHide. This includes an automatic close from
        /// HideIfCompleted.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            _onHide?.Invoke();
        }

        /// <summary>
        /// Left empty, so the base class's key handling does not run while loading is shown.
        /// </summary>
        protected override void ProcessKeysInput()
        {
        }

        private static string GetProgressText()
        {
            // The value is truncated, not rounded. A shown progress of 0.456 gives "45 %", and
            // 0.004 gives 0, which is lifted to "1 %".
            int value = Mathf.Max(MinShownProgress, (int)(_shownProgress * 100));

            return $"{value} %";
        }

        private void UpdateProgressView()
        {
            if (_getProgressFunc != null)
            {
                _realProgress = _getProgressFunc();
                // The speed is the remaining gap divided by the smoothing time. The shown value
                // therefore covers a fixed fraction of the gap each second and slows as it gets
                // close. With real 0.8, shown 0.2 and a smoothing time of 2, the speed is 0.3 per
                // second. If the real progress drops below the shown value, the speed clamps to 0
                // and the shown value holds.
                _progressSpeed = Mathf.Max(0f, (_realProgress - _shownProgress) / _progressSmoothTime);
                _shownProgress = Mathf.MoveTowards(_shownProgress, _realProgress, _progressSpeed * Time.deltaTime);

                _textProgress.text = GetProgressText();
            }
        }

        private void HideIfCompleted()
        {
            if (_isCompletedFunc != null && _isCompletedFunc())
            {
                Hide();
            }
        }

        public enum Mode
        {
            Full,
            Transparent,
            Minimal,
        }
    }
}
