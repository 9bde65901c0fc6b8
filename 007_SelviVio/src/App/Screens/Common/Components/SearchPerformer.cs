/*
 * Runs user searches through the chat service, either from the search field after a typing delay
 * or directly by role id. Each edit raises OnSearchValueChanged. Text of at least MinSearchLength
 * arms a deadline and shows the progress tip. Update sends one hidden public SearchRequestData
 * once the deadline passes, if the text is still long enough. Replies arrive through the chat data
 * events. A reply raises OnSearchSuccess with the sender's user id only if it comes within
 * MaxChatSearchDuration of the last request and matches the current text or the last role id.
 */
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Systems.Communication.Model.Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace SelviVio.App.Screens.Common.Components
{
	public class SearchPerformer : MonoBehaviour
	{
		public event Action<string> OnSearchValueChanged = value => {};
		public event Action<int> OnSearchSuccess = userId => {};

		private const float MaxChatSearchDuration = 10;

		[SerializeField]
		private TMP_InputField _inputFieldSearch;

		[SerializeField]
		private GameObject _gameObjectProgressTip;

		[SerializeField]
		private float _timeoutBeforeSearch = 1;

		/// <summary>
		/// Time of the last request sent, used to reject late replies.
		/// </summary>
		private float _chatSearchRequestTime;
		/// <summary>
		/// float.MaxValue means no search is pending, so the check in Update never passes.
		/// </summary>
		private float _timeToRequestUsers = float.MaxValue;
		private int _lastSearchRoleId;

		private static EventSettingsData EventSettings => SharedModel.EventSettings;
		private static int MinSearchLength => EventSettings.MinSearchLength;

		public void ResetSearch()
		{
			_inputFieldSearch.text = string.Empty;
		}

		public void ShowProgressTip()
		{
			_gameObjectProgressTip.SetActive(true);
			_gameObjectProgressTip.transform.SetAsLastSibling();
		}

		public void HideProgressTip()
		{
			_gameObjectProgressTip.SetActive(false);
		}

		public void RequestByChat(int playerRoleValue)
		{
			// Role ids of zero or below are ignored. Replies with SearchRoleId 0 are treated as
			// text searches.
			if (playerRoleValue > 0)
			{
				_chatSearchRequestTime = Time.time;
				_lastSearchRoleId = playerRoleValue;
				HideAllTips();
				ChatService.SendHiddenPublic(new SearchRequestData {SearchRoleId = _lastSearchRoleId});
			}
		}

		private void OnEnable()
		{
			_inputFieldSearch.onValueChanged.AddListener(InputFieldValueHandler);

			ChatService.DataEvents.AddHandler<SearchResponseData>(SearchResponseHandler);
		}

		private void OnDisable()
		{
			_inputFieldSearch.onValueChanged.RemoveListener(InputFieldValueHandler);

			ChatService.DataEvents.RemoveHandler<SearchResponseData>(SearchResponseHandler);
		}

		private void Update()
		{
			RequestUsersIfNeed();
		}

		private void InputFieldValueHandler(string value)
		{
			OnSearchValueChanged.Invoke(value);

			// A null value gives a null length, the comparison is false, and the tips are hidden.
			// Each qualifying keystroke pushes the deadline back. With a timeout of 1, edits at
			// 3.0 and 3.4 lead to one request once the time passes 4.4.
			if (value?.Length >= MinSearchLength)
			{
				_timeToRequestUsers = Time.time + _timeoutBeforeSearch;
				ShowProgressTip();
			}
			else
			{
				HideAllTips();
			}
		}

		private void RequestUsersIfNeed()
		{
			if (Time.time > _timeToRequestUsers)
			{
				// The text is checked again because it may have been shortened below the minimum
				// after the deadline was armed.
				if (_inputFieldSearch.text?.Length >= MinSearchLength)
				{
					// Disarms the deadline so the request goes out once, not every frame.
					_timeToRequestUsers = float.MaxValue;
					_chatSearchRequestTime = Time.time;
					HideAllTips();
					ChatService.SendHiddenPublic(new SearchRequestData {SearchText = _inputFieldSearch.text});
				}
			}
		}

		private void SearchResponseHandler(SearchResponseData data)
		{
			// The limit is inclusive: for a request sent at 5, a reply at 15 is accepted and one
			// at 15.1 is dropped.
			if (Time.time - _chatSearchRequestTime <= MaxChatSearchDuration)
			{
				if ((data.SearchRoleId == 0 && data.SearchText == _inputFieldSearch.text) ||
				    (data.SearchRoleId > 0 && data.SearchRoleId == _lastSearchRoleId))
				{
					OnSearchSuccess.Invoke(data.SenderUserId);
				}
			}
		}

		private void HideAllTips()
		{
			_gameObjectProgressTip.SetActive(false);
		}
	}
}
