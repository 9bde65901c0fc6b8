/*
 * Shows one popup message when enabled and another when disabled, skipping messages that are
 * empty.
 */
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using UnityEngine;

namespace SelviVio.Activities.Components.Helpers
{
	public class MessageHelper : MonoBehaviour
    {
		[SerializeField] private string _enableMessage;
		[SerializeField] private string _enableButton = "cmn.Cool";

		[SerializeField] private string _disableMessage;
		[SerializeField] private string _disableButton = "cmn.Cool";

		private bool WasEnabled { get; set; }

		private void OnEnable()
		{
			Message.ShowIfNotEmpty(_enableMessage, _enableButton);
			WasEnabled = true;
		}

		private void OnDisable()
		{
			// The flag keeps the disable message from showing unless an enable came first.
			if (WasEnabled)
			{
				Message.ShowIfNotEmpty(_disableMessage, _disableButton);
				WasEnabled = false;
			}
		}
	}
}
