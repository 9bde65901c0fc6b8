/*
 * Base for popups that let the player answer another user's voice request. Show stores the user
 * id, fills the name and info through the badge utility and activates the popup. Yes or the Y key
 * passes Accept and Reject as the two callbacks of a microphone request, while No or N rejects
 * directly. Subclasses supply the accept and reject actions, which receive the stored id before
 * the popup hides.
 */
using System;
using SelviVio.App.Screens.Common.Utils;
using SelviVio.Core.Modules.Loadings.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Popups.Voice.Decide
{
    public abstract class BaseDecidePopupSubview : BaseVoicePopupSubview
    {
        [SerializeField] private TextMeshProUGUI _textName;
        [SerializeField] private TextMeshProUGUI _textInfo;
        [SerializeField] private LoadingHelperUi _loadingHelper;
        [SerializeField] private Button _buttonYes;
        [SerializeField] private Button _buttonNo;

        private int _userId;
        
        protected abstract Action<int> AcceptMethod { get; }
        protected abstract Action<int> RejectMethod { get; }

        public void Show(int userId)
        {
            _userId = userId;
            
            BadgeUtil.Set(userId, _textName, _textInfo, false, new BaseLoadingHelper[] { _loadingHelper });

            gameObject.SetActive(true);
        }

        protected override void ProcessKeysInput()
        {
            base.ProcessKeysInput();
            
            if (Input.GetKeyDown(KeyCode.Y))
            {
                AcceptIfRequestMicrophoneOrReject();
            }
            else if (Input.GetKeyDown(KeyCode.N))
            {
                Reject();
            }
        }

        protected override void Awake()
        {
            _buttonYes.onClick.AddListener(AcceptIfRequestMicrophoneOrReject);
            _buttonNo.onClick.AddListener(Reject);
        }

        private void AcceptIfRequestMicrophoneOrReject()
        {
            MicrophoneUtil.TryRequest(Accept, Reject);
        }

        private void Accept()
        {
            AcceptReject(AcceptMethod);
        }

        private void Reject()
        {
            AcceptReject(RejectMethod);
        }

        private void AcceptReject(Action<int> method)
        {
            // _userId is 0 until Show sets it, so Show must run before any answer.
            method(_userId);
            Hide();
        }
    }
}
