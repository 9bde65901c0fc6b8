/*
 * Shows a localized yes/no question with optional format arguments. The Yes button or the Y key
 * runs the stored callback and then hides. The No button or the N key only hides.
 */
using SelviVio.Core.Modules.Localization.Components.Localizers;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Common.Popups.Confirm
{
	public class ConfirmPopupSubview : BasePopupSubview
	{
		[SerializeField]
		private BaseTextLocalizer _textContent;

		[SerializeField]
		private Button _buttonYes;

		[SerializeField]
		private Button _buttonNo;

		private Action _onConfirmed;

		public void Show(string localizationId, Action onConfirmed, params object[] objectsForFormat)
		{
			_onConfirmed = onConfirmed;

			_textContent.ChangeId(localizationId, objectsForFormat);

			gameObject.SetActive(true);
		}

		protected override void ProcessKeysInput()
		{
			// The base class handles its own keys first, then Y and N are checked.
			base.ProcessKeysInput();

			if (Input.GetKeyDown(KeyCode.Y))
			{
				ConfirmAndHide();
			}
			else if (Input.GetKeyDown(KeyCode.N))
			{
				Hide();
			}
		}

		protected override void Awake()
		{
			_buttonYes.onClick.AddListener(ConfirmAndHide);
			_buttonNo.onClick.AddListener(Hide);
		}

		private void ConfirmAndHide()
		{
			// The callback may be null, and confirming then only hides. It runs before Hide.
			_onConfirmed?.Invoke();
			Hide();
		}
	}
}
