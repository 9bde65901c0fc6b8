/*
 * Provides the HUD controls for in-world video streams: a volume slider, an alternative-stream
 * toggle and a refresh button, each also reachable from the keyboard. The slider and toggle write
 * straight to WorldModule and VideoStreamsModel. OnEnable copies the current values back into the
 * controls and subscribes to the model's change events. Those events show the toggle only when an
 * alternative stream exists, and show the refresh button and progress helper only when any stream
 * exists. Refresh disables every listed VideoStreamPerformer, waits, then lets each one decide its
 * enabled state again.
 */
using SelviVio.App.Modules.World;
using SelviVio.App.Modules.World.Components;
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Screens.Common;
using SelviVio.App.Screens.Common.Components;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using PrinoNo.CoreLib.Patterns.Listing;
using PrinoNo.CoreLib.Utils.UnityBased;
using Input = UnityEngine.Input;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.VideoSettings
{
    public class VideoSettingsHudSubview : BaseHudSubview
    {
        /// <summary>
        /// Seconds between showing the progress helper and asking the performers to re-evaluate
        /// their enabled state.
        /// </summary>
        private const float RefreshDelay = 5.5f;


        [SerializeField]
        private float _volumeStep = 0.1f;

        [SerializeField]
        private Slider _sliderVolume;

        [SerializeField]
        private Button _buttonRefresh;
        
        [SerializeField]
        private ProgressHelper _progressHelper;

        [SerializeField]
        private Toggle _toggleAlternativeMode;


        protected override void Awake()
        {
            base.Awake();

            _toggleAlternativeMode.onValueChanged.AddListener(VideoStreamsModel.ChangeAlternativeMode);
            _sliderVolume.onValueChanged.AddListener(WorldModule.ChangeVideoStreamsVolume);
            _buttonRefresh.onClick.AddListener(HandleRefresh);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The listeners from Awake are already attached, so if a control differs from the
            // model these assignments fire them with the model's own value.
            _toggleAlternativeMode.isOn = VideoStreamsModel.UseAlternative;
            _sliderVolume.value = WorldModule.VideoStreamsVolume;

            VideoStreamsModel.OnHasAlternativeStreamChanged += UpdateAlternativeToggleState;
            VideoStreamsModel.OnIsAnyStreamChanged += UpdateRefreshButtonState;

            UpdateAlternativeToggleState();
            UpdateRefreshButtonState();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            VideoStreamsModel.OnHasAlternativeStreamChanged -= UpdateAlternativeToggleState;
            VideoStreamsModel.OnIsAnyStreamChanged -= UpdateRefreshButtonState;
        }


        protected override void ProcessKeysInput()
        {
            ProcessKeysVolumeInput();
            ProcessKeysAlternativeInput();
            ProcessKeysRefreshInput();
        }

        private void ProcessKeysVolumeInput()
        {
            if (_sliderVolume.interactable)
            {
                if (Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.Plus))
                {
                    // Clamped to 0..1, so 0.95 plus the default step 0.1 becomes 1. Changing value
                    // fires the slider listener, which passes the new volume on to WorldModule as
                    // well.
                    _sliderVolume.value = Mathf.Clamp01(_sliderVolume.value + _volumeStep);
                }
                if (Input.GetKeyDown(KeyCode.Minus))
                {
                    _sliderVolume.value = Mathf.Clamp01(_sliderVolume.value - _volumeStep);
                }
            }
        }

        private void ProcessKeysAlternativeInput()
        {
            if (_toggleAlternativeMode.gameObject.activeSelf && Input.GetKeyDown(KeyCode.O))
            {
                _toggleAlternativeMode.isOn = !_toggleAlternativeMode.isOn;
            }
        }

        private void ProcessKeysRefreshInput()
        {
            if (_buttonRefresh.gameObject.activeSelf && Input.GetKeyDown(KeyCode.V))
            {
                HandleRefresh();
            }
        }

        private void HandleRefresh()
        {
            ListedMonoBehaviour<VideoStreamPerformer>.ForEach(v => v.Disable());

            // Performers are disabled at once, and the progress helper appears three frames later.
            // Each performer re-evaluates RefreshDelay seconds after that, so 5.5 seconds plus
            // three frames after the click.
            this.CallAfterFrames(() =>
            {
                _progressHelper.gameObject.SetActive(true);

                CoroutinesUtil.CallAfter(RefreshDelay, this, () =>
                {
                    ListedMonoBehaviour<VideoStreamPerformer>.ForEach(v => v.UpdateEnablingState());
                });
            }, 3);
        }


        private void UpdateAlternativeToggleState()
        {
            _toggleAlternativeMode.gameObject.SetActive(VideoStreamsModel.HasAlternativeStream);
        }

        private void UpdateRefreshButtonState()
        {
            var isAnyStream = VideoStreamsModel.IsAnyStream;

            _buttonRefresh.gameObject.SetActive(isAnyStream);
            _progressHelper.gameObject.SetActive(isAnyStream);
        }
    }
}
