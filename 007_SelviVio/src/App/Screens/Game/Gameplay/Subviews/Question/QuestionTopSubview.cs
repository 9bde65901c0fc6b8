/*
 * Lets the player type a question and posts it as visible text to the special chat channel, if one
 * exists. Each enable clears the field and schedules it to be focused.
 */
using SelviVio.App.Screens.Common;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using TMPro;
using PrinoNo.UILib.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Question
{
	public class QuestionTopSubview: BaseTopSubview
	{
		[SerializeField] private TMP_InputField   _inputFieldQuestion;
		[SerializeField] private Button     	  _buttonSend;

		protected override void Awake()
		{
			base.Awake();
			
			_buttonSend.onClick.AddListener(SendClickHandler);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			
			_inputFieldQuestion.text = string.Empty;
			// Focus is deferred by three frames through the helper.
			UiUtil.SelectAfterFramesIfNotMobile(_inputFieldQuestion, this, 3);
		}

		private void SendClickHandler()
		{
			string text = _inputFieldQuestion.text;
			
			// Whitespace-only input is not sent, but the untrimmed text is what goes out. The
			// panel closes in every case, including when no special channel exists.
			if (text.Trim().Length > 0)
			{
				var channel = ChatService.GetSpecialChannelIfPresent();
			
				if (channel != null)
				{
					ChatService.SendVisible(channel, new TextVisibleData
					{
						Text = text
					});
				}
			}

			gameObject.SetActive(false);
		}
	}
}
