/*
 * Draws one entry in the voice user list: a user's name, initials and info, plus a circular
 * indicator animated while that user speaks. Set stores the user id and finds the SpeakerHolder
 * whose UserId string matches it. It then fills the badge, asking that user for it over hidden
 * private chat when UsersModel has none yet. While enabled, the item is in the player loop and
 * re-evaluates the indicator on every update. Disabling removes it from the loop, drops any
 * pending badge handler and stops the indicator.
 */
using System;
using DG.Tweening;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Modules.Loadings.Components;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Services.Voice.Components;
using SelviVio.Core.Systems.Communication.Model.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Patterns.Listing;
using PrinoNo.UILib.Components.Graphics;


namespace SelviVio.App.Screens.Game.Gameplay.Subviews.VoiceHud
{
    public class VoiceUserItem : MonoBehaviour, IUpdateLooped
    {
        [SerializeField]
        private BaseLoadingHelper[] _loadingHelpers;

        [SerializeField]
        private TextMeshProUGUI _textName;

        [SerializeField]
        private TextMeshProUGUI _textNameInitials;

        [SerializeField]
        private TextMeshProUGUI _textInfo;

        [SerializeField]
        private BaseCircleGraphic _progressIndicator;

        [SerializeField]
        private Button _buttonSendMessage;

        private int _userId;
        /// <summary>
        /// Null when no listed SpeakerHolder matches the id; ProcessUpdate then treats that user as
        /// silent.
        /// </summary>
        private SpeakerHolder _speakerHolder;

        private bool _isIndicator;

        /// <summary>
        /// Prevents subscribing the badge response handler twice when Set runs again before a reply
        /// arrives.
        /// </summary>
        private bool _wasBadgeHandlerAdded;

        public void Set(int userId)
        {
            _userId = userId;
            _speakerHolder = ListedMonoBehaviour<SpeakerHolder>.Find(h => h.UserId.Equals(userId.ToString()));
            UpdateBadgeViewOrRequest();
        }


        void IUpdateLooped.ProcessUpdate()
        {
            // The local user's indicator follows the microphone level while transmitting; other
            // users' indicators follow their speaker playback.
            var isMyItem = _userId == UsersModel.CurrentUserId;
            var isIndicator = VoiceService.WantTransmit && VoiceService.IsSufficientRecorderLevel;
            var isPlaying = _speakerHolder != null && _speakerHolder.IsPlaying;
            var state = isMyItem ? isIndicator : isPlaying;
            ChangeIndicatorStateIfNeed(state);
        }


        private void Awake()
        {
            if (_buttonSendMessage != null)
            {
                _buttonSendMessage.onClick.AddListener(SendMessageClickHandler);
            }
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);

            RemoveBadgeHandlerIfNeed();
            ChangeIndicatorStateIfNeed(false);
        }


        private void BadgeResponseHandler(BadgeResponseData data)
        {
            // Responses from other users are ignored; the handler stays subscribed until this
            // user's reply arrives or the item is disabled.
            if (data.SenderUserId == _userId)
            {
                RemoveBadgeHandlerIfNeed();
                UpdateBadgeView();
            }
        }


        private void UpdateBadgeViewOrRequest()
        {
            // Clears the previous user's text and loading state first, because pooled items are
            // reused for different users.
            BadgeUtil.Reset(_textName, _textInfo, _loadingHelpers);

            if (UsersModel.ContainsBadge(_userId))
            {
                UpdateBadgeView();
            }
            else
            {
                AddBadgeHandlerIfNeed();
                ChatService.SendHiddenPrivate(_userId, BadgeRequestData.Instance);
            }
        }

        private void AddBadgeHandlerIfNeed()
        {
            if (!_wasBadgeHandlerAdded)
            {
                ChatService.DataEvents.AddHandler<BadgeResponseData>(BadgeResponseHandler);
                _wasBadgeHandlerAdded = true;
            }
        }

        private void RemoveBadgeHandlerIfNeed()
        {
            if (_wasBadgeHandlerAdded)
            {
                ChatService.DataEvents.RemoveHandler<BadgeResponseData>(BadgeResponseHandler);
                _wasBadgeHandlerAdded = false;
            }
        }

        private void UpdateBadgeView()
        {
            BadgeUtil.Set(_userId, _textNameInitials, null, true);
            BadgeUtil.Set(_userId, _textName, _textInfo, false, _loadingHelpers);
        }


        private void ChangeIndicatorStateIfNeed(bool isIndicator)
        {
            if (_isIndicator != isIndicator)
            {
                _isIndicator = isIndicator;

                // Any running tween is killed and the fill reset before a new one starts, so
                // repeated toggling never stacks animations.
                _progressIndicator.DOKill();
                _progressIndicator.AngleFill = 0;

                if (_isIndicator)
                {
                    // Tweens AngleFill from 0 to 360 over one second and back, repeating with no
                    // end (-1 loops) until killed.
                    DOTween.To(GetTweenValue, SetTweenValue, 360, 1)
                        .SetTarget(_progressIndicator)
                        .SetLoops(-1, LoopType.Yoyo);
                }
            }
        }

        private float GetTweenValue()
        {
            return _progressIndicator.AngleFill;
        }

        private void SetTweenValue(float value)
        {
            _progressIndicator.AngleFill = value;
        }


        private void SendMessageClickHandler()
        {
            ChatService.DispatchWantSendMessage(_userId);
        }
    }
}
