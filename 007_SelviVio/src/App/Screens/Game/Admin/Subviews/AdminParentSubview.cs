/*
 * Hosts the admin pages. Each BaseAdminSubview child registers here, and its activation button is
 * moved into a shared button bar. Clicking a page's button hides the bar and shows that page, and
 * the bar returns when the page raises OnHide. Disabling the parent deactivates every registered
 * page.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Screens.Common;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Screens.Game.Admin.Subviews {
	public class AdminParentSubview : BaseTopSubview {
		private readonly List<BaseAdminSubview> _adminSubviews = new List<BaseAdminSubview>();
		
		[SerializeField] private GameObject _gameObjectButtons;

		public void Show() {
			gameObject.SetActive(true);
			ShowButtons();
		}
		
		/// <summary>
		/// Both this Start and each page's own Start call Register, so the Contains check keeps a
		/// page from getting a second click listener and OnHide handler.
		/// </summary>
		public void Register(BaseAdminSubview s) {
			if (!_adminSubviews.Contains(s)) {
				Button adminSubviewButton = s._buttonToActivateSubview;
				
				adminSubviewButton.transform.SetParent(_gameObjectButtons.transform);
				adminSubviewButton.transform.localScale = UnityEngine.Vector3.one;
				adminSubviewButton.onClick.AddListener(() => {
					HideButtons();
					s.Show();
				});
				
				s.gameObject.SetActive(false);
				s.OnHide += ShowButtons;
				
				_adminSubviews.Add(s);
			}
		}
		
		protected override void OnDisable() {
			base.OnDisable();
			HideSubviews();
		}
		
		private void Start() {
			Array.ForEach(GetComponentsInChildren<BaseAdminSubview>(true), Register);
		}

		private void ShowButtons() {
			_gameObjectButtons.SetActive(true);
		}
		
		private void HideButtons() {
			_gameObjectButtons.SetActive(false);
		}

		private void HideSubviews() {
			_adminSubviews.SetGameObjectsState(false);
		}
	}
}
