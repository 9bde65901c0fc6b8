/*
 * Admin row that edits one video stream, identified by id. Init binds the id, shows the row, loads
 * the stream from WorldModule and reloads it whenever the module reports updated streams.
 * GetVideoStream turns the fields into VideoStreamData, returning one only when the row is
 * selected unless forced. The test button switches WorldModule test data on or off for this id,
 * the apply button re-sends the current fields while test data is active, and a URL ending in
 * .m3u8 locks the looping and server-time-sync toggles.
 */
using System.Globalization;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.Core.Services.Server;
using SelviVio.App.Modules.World;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Admin.Components
{
    public class VideoStreamItem : MonoBehaviour
    {
        private const string ButtonTestStartTest = "START TEST";
        private const string ButtonTestStopTest = "STOP TEST";

        [SerializeField]
        private InputField _inputFieldRequestedHeight;

        [SerializeField]
        private InputField _inputFieldUrl;

        [SerializeField]
        private InputField _inputFieldUrlTranslated;

        [SerializeField]
        private InputField _inputFieldTime;

        [SerializeField]
        private InputField _inputFieldVolumeMultiplier;

        [SerializeField]
        private Text _textVideoStreamName;

        [SerializeField]
        private Text _textState;

        [SerializeField]
        private Toggle _toggleSelected;

        [SerializeField]
        private Button _buttonStartStopTest;

        [SerializeField]
        private Button _buttonApplyTestData;

        [SerializeField]
        private Toggle _toggleLooping;

        [SerializeField]
        private Toggle _toggleServerTimeSync;

        [SerializeField]
        private ChromakeySettingsItem _chromakeySettingsItem;

        private int _videoId;

        /// <summary>
        /// int.Parse uses the current culture and throws on empty or non-numeric text, so an
        /// invalid height makes GetVideoStream throw.
        /// </summary>
        private int RequestedHeight => int.Parse(_inputFieldRequestedHeight.text);

        public void Init(int videoId, string enumName)
        {
            _videoId = videoId;
            _textVideoStreamName.text = enumName;
            gameObject.SetActive(true);
            // Loads once before subscribing; OnDestroy removes this handler again.
            SetVideoStreamDataFromWorldModel();
            WorldModule.OnVideoStreamsUpdated += SetVideoStreamDataFromWorldModel;
        }

        private void SetVideoStreamDataFromWorldModel()
        {
            // When the model has no stream with this id, the fields keep their content, but both
            // buttons are still refreshed.
            VideoStreamData video = WorldModule.VideoStreams.VideoStreams.Find(s => s.VideoId == _videoId);
            if (video != null)
            {
                SetVideoStream(video);
            }

            UpdateStartStopTestButtonAppearance();
            UpdateApplyTestDataButtonAppearance();
        }

        /// <summary>
        /// Returns null when the row is unselected and not forced. Volume and time are parsed with
        /// the invariant culture and throw on text that is not a number.
        /// </summary>
        public VideoStreamData GetVideoStream(bool getIfIsntSelected = false)
        {
            if (getIfIsntSelected || _toggleSelected.isOn)
            {
                return new VideoStreamData
                {
                    VideoId = _videoId,
                    DirectUrl = _inputFieldUrl.text,
                    DirectUrlAlternative = _inputFieldUrlTranslated.text,
                    Height = RequestedHeight,
                    Volume = float.Parse(_inputFieldVolumeMultiplier.text, NumberStyles.Float, NumberFormatInfo.InvariantInfo),
                    Time = float.Parse(_inputFieldTime.text, NumberStyles.Float, NumberFormatInfo.InvariantInfo),
                    IsLoop = _toggleLooping.isOn,
                    ChromakeyShaderData = _chromakeySettingsItem.GetData(),
                    StartServerTime = _toggleServerTimeSync.isOn ? ServerService.GetServerTime() : 0.0
                };
            }

            return null;
        }

        private void SetVideoStream(VideoStreamData data)
        {
            // A stream found in the model marks the row as selected.
            _toggleSelected.isOn = true;
            _inputFieldUrl.text = data.DirectUrl;
            _inputFieldUrlTranslated.text = data.DirectUrlAlternative;
            _inputFieldRequestedHeight.text = data.Height.ToString();
            _inputFieldVolumeMultiplier.text = data.Volume.ToString(NumberFormatInfo.InvariantInfo);
            _inputFieldTime.text = data.Time.ToString(NumberFormatInfo.InvariantInfo);
            _toggleLooping.isOn = data.IsLoop;
            _toggleServerTimeSync.isOn = data.StartServerTime > 0;
            _chromakeySettingsItem.SetData(data.ChromakeyShaderData);
        }

        private void Awake()
        {
            _textState.text = string.Empty;
            _buttonStartStopTest.onClick.AddListener(OnStartStopTestButtonClicked);
            _buttonApplyTestData.onClick.AddListener(OnButtonApplyTestDataClicked);
            // Buttons start in the state matching WorldModule, before any Init call.
            UpdateStartStopTestButtonAppearance();
            UpdateApplyTestDataButtonAppearance();
            _inputFieldUrl.onValueChanged.AddListener(UpdateSettingsDependsOnUrl);
        }

        private void OnDestroy()
        {
            WorldModule.OnVideoStreamsUpdated -= SetVideoStreamDataFromWorldModel;
        }
        
        private void UpdateStartStopTestButtonAppearance()
        {
            var isTestModeActive = WorldModule.IsUsingTestVideoStreamsData(_videoId);
            _buttonStartStopTest.GetComponentInChildren<Text>().text =
                isTestModeActive ? ButtonTestStopTest : ButtonTestStartTest;
            // Active test mode shows "STOP TEST" on a red button, otherwise "START TEST" on white.
            _buttonStartStopTest.GetComponentInChildren<Image>().color =
                isTestModeActive ? Color.red : Color.white;
        }

        public void OnStartStopTestButtonClicked()
        {
            // Stopping reloads the model's values, replacing any edits in the fields. Starting
            // sends the current fields even when the row is unselected.
            if (WorldModule.IsUsingTestVideoStreamsData(_videoId))
            {
                WorldModule.StopUsingTestVideoStreamsData(_videoId);
                SetVideoStreamDataFromWorldModel();
            }
            else
            {
                VideoStreamData video = GetVideoStream(true);
                WorldModule.UseVideoStreamTestData(video);
            }

            UpdateStartStopTestButtonAppearance();
            UpdateApplyTestDataButtonAppearance();
        }

        public void UpdateApplyTestDataButtonAppearance()
        {
            // Applying only makes sense while this id is using test data, so the button is hidden
            // otherwise.
            _buttonApplyTestData.gameObject.SetActive(WorldModule.IsUsingTestVideoStreamsData(_videoId));
        }

        public void OnButtonApplyTestDataClicked()
        {
            VideoStreamData video = GetVideoStream(true);
            WorldModule.UseVideoStreamTestData(video);
        }

        private void UpdateSettingsDependsOnUrl(string url)
        {
            // For example "stream.m3u8" gives isFile false and makes both toggles
            // non-interactable. The check is on the exact ending, so "STREAM.M3U8" counts as a
            // file.
            bool isFile = !url.EndsWith(".m3u8");
            _toggleLooping.interactable = isFile;
            _toggleServerTimeSync.interactable = isFile;
        }
    }
}
