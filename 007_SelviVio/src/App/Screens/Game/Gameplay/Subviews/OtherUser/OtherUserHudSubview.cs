/*
 * Hides the other-user panel whenever this HUD is enabled, and opens it for whichever user id the
 * users model raises an interaction request for.
 */
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Users;
using UnityEngine;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.OtherUser
{
	public class OtherUserHudSubview: BaseHudSubview
	{
		[SerializeField] private OtherUserTopSubview _otherUserTopSubview;
		
		protected override void OnEnable()
		{
			base.OnEnable();
			
			_otherUserTopSubview.gameObject      .SetActive(false);
			UsersModel.OnWantInteractWith += _otherUserTopSubview.Show;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			
			// This mirrors the subscription in OnEnable, so each enable adds exactly one handler
			// and a disabled HUD stops reacting.
			UsersModel.OnWantInteractWith -= _otherUserTopSubview.Show;
		}
	}
}
