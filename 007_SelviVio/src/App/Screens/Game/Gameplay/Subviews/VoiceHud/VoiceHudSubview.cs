/*
 * Runs the voice chat HUD: it lists the users in the current voice room, switches the microphone
 * between a toggle and push-to-talk, and offers leave and rejoin actions. While enabled it listens
 * to VoiceService room events and to GameSettingsData changes. Each room change returns all user
 * items to the pool and rebuilds the list with the current user first. The cached push-to-talk
 * setting decides which microphone control is visible and how the M key acts. The scroll arrow
 * shows only while the list overflows and is not near its right end.
 */
using System.Collections.Generic;
using SelviVio.App.Modules.World;
using SelviVio.App.Screens.Common;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Services.Voice.Components;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.UILib.Components.Helpers;
using Input = UnityEngine.Input;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.VoiceHud
{
    public class VoiceHudSubview : BaseHudSubview
    {
        [SerializeField]
        private List<GameObject> _showWhenInRoom = new List<GameObject>();

        [SerializeField]
        private Button _buttonExit;

        [SerializeField]
        private Button _buttonRefreshVoice;

        [SerializeField]
        private Toggle _toggleMicEnabled;

        [SerializeField]
        private PressingHelper _pressingHelperMic;

        [SerializeField]
        private VoiceUserItem _voiceUserItemPrefab;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private Button _buttonScrollArrow;

        /// <summary>
        /// The pool's items are parented to the scroll content; _voiceUserItems holds the active
        /// ones so the next rebuild can return them to the pool.
        /// </summary>
        private readonly Pool<VoiceUserItem> _voiceUserItemsPool = new Pool<VoiceUserItem>();
        private readonly List<VoiceUserItem> _voiceUserItems = new List<VoiceUserItem>();


        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>();
        private static bool IsInVoiceChat => VoiceService.IsInVoiceChat;
        private static bool IsInRoom => VoiceService.IsInRoom;

        private float ViewportWidth => _scrollRect.viewport.rect.width;
        private float ContentWidth => _scrollRect.content.rect.width;
        /// <summary>
        /// Width of the content beyond the viewport; zero or less means there is nothing to scroll.
        /// </summary>
        private float ScrolledWidth => ContentWidth - ViewportWidth;

        /// <summary>
        /// Cached push-to-talk setting; GameSettingsHandler compares against it, so
        /// HandlePushToTalk runs only when the setting actually changes.
        /// </summary>
        private bool LastUsePushToTalk { get; set; }


        protected override void Awake()
        {
            base.Awake();

            LastUsePushToTalk = GameSettings.UsePushToTalk;

            _toggleMicEnabled.onValueChanged.AddListener(VoiceService.ChangeTransmitState);
            _pressingHelperMic.OnStateChanged += PressingHelperHandler;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            VoiceService.OnRoomUsersChanged += HandleVoiceChanged;
            VoiceService.OnRoomLeave += HandleVoiceChanged;
            VoiceService.OnRoomJoined += HandleRoomJoined;
            LocalModel.DataEvents.AddHandler<GameSettingsData>(GameSettingsHandler);

            // The listener from Awake is already attached, so a value differing from the toggle is
            // sent back to ChangeTransmitState.
            _toggleMicEnabled.isOn = VoiceService.WantTransmit;
            _buttonExit.onClick.AddListener(TryLeaveVoiceChat);
            _buttonRefreshVoice.onClick.AddListener(RefreshVoice);
            _buttonScrollArrow.onClick.AddListener(ScrollArrowHandler);
            _scrollRect.onValueChanged.AddListener(ScrollHandler);

            HandleVoiceChanged();
            // Re-read on every enable because settings events are not received while disabled.
            // HandlePushToTalk then reapplies the mode, which resets transmitting: off for
            // push-to-talk, on otherwise.
            LastUsePushToTalk = GameSettings.UsePushToTalk;
            HandlePushToTalk();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            VoiceService.OnRoomUsersChanged -= HandleVoiceChanged;
            VoiceService.OnRoomLeave -= HandleVoiceChanged;
            VoiceService.OnRoomJoined -= HandleRoomJoined;
            LocalModel.DataEvents.RemoveHandler<GameSettingsData>(GameSettingsHandler);

            _buttonExit.onClick.RemoveListener(TryLeaveVoiceChat);
            _buttonRefreshVoice.onClick.RemoveListener(RefreshVoice);
            _buttonScrollArrow.onClick.RemoveListener(ScrollArrowHandler);
            _scrollRect.onValueChanged.RemoveListener(ScrollHandler);
        }

        protected override void Update()
        {
            base.Update();

            // Microphone keys are handled here in Update under their own check, so they also work
            // while a popup holds input.
            if (InputModule.IsHudOrMiddleUiMode || InputModule.UiInputMode == UiInputMode.Popup)
            {
                ProcessMicrophoneKeyInput();
            }
        }


        protected override void ProcessKeysInput()
        {
            if (IsInVoiceChat && Input.GetKeyDown(KeyCode.Escape))
            {
                TryLeaveVoiceChat();
            }

            // Rejoining with the U key is skipped in drone camera mode.
            if (IsInRoom && Input.GetKeyDown(KeyCode.U) && !CamerasModule.IsDroneMode)
            {
                RefreshVoice();
            }
        }

        private void ProcessMicrophoneKeyInput()
        {
            // With push-to-talk, the M key drives the pressing helper on both press and release;
            // otherwise only a press toggles the microphone.
            if (LastUsePushToTalk)
            {
                ProcessMicrophoneKeyForPushToTalk();
            }
            else if (Input.GetKeyDown(KeyCode.M))
            {
                ProcessMicrophoneKeyDefault();
            }
        }

        private void ProcessMicrophoneKeyForPushToTalk()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                _pressingHelperMic.SetState(true);
            }
            else if (Input.GetKeyUp(KeyCode.M))
            {
                _pressingHelperMic.SetState(false);
            }
        }

        private void ProcessMicrophoneKeyDefault()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                _toggleMicEnabled.isOn = !_toggleMicEnabled.isOn;
            }
        }


        private void HandleRoomJoined(string value)
        {
            RequestMicrophoneIfNotSilent();
            HandleVoiceChanged();
        }

        private void HandleVoiceChanged()
        {
            _voiceUserItemsPool.InitIfNotYet(_voiceUserItemPrefab, _scrollRect.content);
            // Every item goes back to the pool before the rebuild, so each change redraws the
            // whole list.
            _voiceUserItems.DeactivateAndClear(_voiceUserItemsPool);

            _buttonExit.gameObject.SetActive(IsInVoiceChat);

            _showWhenInRoom.SetState(IsInRoom);

            if (IsInRoom)
            {
                // The current user comes first; with other users 7 and 9 the order is the current
                // id, then 7, then 9, since each item is moved to the end as it is added.
                var allIds = new List<int>
                {
                    UsersModel.CurrentUserId
                };

                var otherIds = VoiceService.GetCurrentRoomOtherUsers();
                allIds.AddRange(otherIds);

                allIds.ForEach(AddItem);

                // The arrow check waits three frames so that it reads the widths after the new
                // items are in place.
                this.CallAfterFrames(UpdateScrollArrowState, 3);
            }
        }

        private void AddItem(int userId)
        {
            var item = _voiceUserItemsPool.CreateOrActivate();

            item.Set(userId);

            item.transform.SetAsLastSibling();
            _voiceUserItems.Add(item);
        }


        /// <summary>
        /// Shows only the control for the active mode. Push-to-talk starts with transmitting off
        /// until the helper is pressed; toggle mode turns both the toggle and transmitting on.
        /// </summary>
        private void HandlePushToTalk()
        {
            _pressingHelperMic.gameObject.ChangeStateIfNeed(LastUsePushToTalk);
            _toggleMicEnabled.gameObject.ChangeStateIfNeed(!LastUsePushToTalk);

            if (LastUsePushToTalk)
            {
                VoiceService.ChangeTransmitState(false);
            }
            else
            {
                _toggleMicEnabled.isOn = true;
                VoiceService.ChangeTransmitState(true);
            }
        }

        private void PressingHelperHandler()
        {
            if (LastUsePushToTalk)
            {
                VoiceService.ChangeTransmitState(_pressingHelperMic.IsPressing);
            }
        }


        private void UpdateScrollArrowState()
        {
            // The arrow is shown while the content overflows and the normalized scroll position is
            // below 0.9.
            var result = ScrolledWidth > 0 && _scrollRect.normalizedPosition.x < 0.9f;

            _buttonScrollArrow.gameObject.ChangeStateIfNeed(result);
        }

        private void ScrollArrowHandler()
        {
            // Advances by 80% of a viewport width as a share of the scrollable width. With a
            // viewport of 200 and 500 scrollable, this adds 0.32, so 0.5 becomes 0.82, clamped to
            // at most 1.
            var value = Mathf.Clamp01(_scrollRect.normalizedPosition.x + 0.8f * ViewportWidth / ScrolledWidth);
            _scrollRect.normalizedPosition = Vector2.right * value;
        }


        private void ScrollHandler(Vector2 value)
        {
            UpdateScrollArrowState();
        }


        private void GameSettingsHandler(GameSettingsData data)
        {
            var usePushToTalk = data.UsePushToTalk;

            if (LastUsePushToTalk != usePushToTalk)
            {
                LastUsePushToTalk = usePushToTalk;
                HandlePushToTalk();
            }
        }


        private static void RequestMicrophoneIfNotSilent()
        {
            if (VoiceService.IsNotSilentSendGroup)
            {
                MicrophoneUtil.TryRequest();
            }
        }


        private static void TryLeaveVoiceChat()
        {
            // LeaveVoiceChat is passed as the confirm action, so leaving waits for the user's
            // confirmation.
            Confirm.Show("ExitVoiceChat", VoiceService.LeaveVoiceChat);
        }


        private static void RefreshVoice()
        {
            VoiceService.RejoinRoom();
        }
    }
}
