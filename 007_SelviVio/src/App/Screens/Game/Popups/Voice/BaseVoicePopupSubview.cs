/*
 * Base for voice popups that close themselves after a countdown. Each enable starts a coroutine
 * that, for _waitingDuration seconds, turns a circle graphic and shows the remaining whole
 * seconds, then calls Hide.
 */
using System.Collections;
using SelviVio.App.Screens.Common;
using TMPro;
using UnityEngine;
using PrinoNo.UILib.Components.Graphics;

namespace SelviVio.App.Screens.Game.Popups.Voice
{
    public abstract class BaseVoicePopupSubview : BasePopupSubview
    {
        [SerializeField] private float _waitingDuration = 10;
        [SerializeField] private BaseCircleGraphic _circleProgress;
        [SerializeField] private TextMeshProUGUI _textProgress;
        
        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(WaitingCoroutine());
        }

        private IEnumerator WaitingCoroutine()
        {
            var startTime = Time.time;

            while (Time.time <= startTime + _waitingDuration)
            {
                var angle = 360 * (Time.time - startTime) / _waitingDuration;
                _circleProgress.AngleFill = angle;
                _circleProgress.AngleStart = angle;
                // The value is truncated and shown with two digits: with a 10 s duration and 2.6 s
                // elapsed it shows 07.
                _textProgress.text = $"{(int)(_waitingDuration - (Time.time - startTime)):D2}";
                
                yield return null;
            }
            
            Hide();
        }
    }
}
