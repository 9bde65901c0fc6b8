/*
 * Base for one admin page. It owns a button that the parent admin view places in its button bar.
 * It also has a status line written to whichever of the legacy Text and TMP text is assigned.
 */
using SelviVio.App.Screens.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Admin.Subviews {
	public abstract class BaseAdminSubview : BaseTopSubview {
		[SerializeField] public Button _buttonToActivateSubview;
		[SerializeField] private Text _textStateLegacy;
		[SerializeField] private TMPro.TMP_Text _textState;

		public virtual void Show() {
			gameObject.SetActive(true);
			SetState(string.Empty);
		}
		
		protected virtual void Start() {
			GetComponentInParent<AdminParentSubview>().Register(this);
		}

		/// <summary>
		/// The parent view reparents this button out of the page, so destroying the page alone
		/// would leave it in the bar.
		/// </summary>
		protected virtual void OnDestroy() {
			Destroy(_buttonToActivateSubview.gameObject);
		}
		
		protected void SetStateAsSending() {
			SetState("Sending...");
		}
		
		protected void SetStateAsSent() {
			SetState("Successfully sent!");
		}

		private void SetState(string text) {
			if (_textStateLegacy != null) {
				_textStateLegacy.text = text;
			}

			if (_textState != null) {
				_textState.text = text;
			}
		}
	}
}
