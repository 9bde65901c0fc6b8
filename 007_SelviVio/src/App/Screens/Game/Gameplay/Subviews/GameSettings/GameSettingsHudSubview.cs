/*
 * Opens the game settings panel when the settings button is clicked or when G is pressed in the
 * key handling hook this HUD overrides.
 */
using SelviVio.App.Screens.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.GameSettings
{
	public class GameSettingsHudSubview: BaseHudSubview
	{
		[SerializeField] private Button	_buttonSettings;
		
		[SerializeField] private GameSettingsTopSubview _gameSettingsTopSubview;

		protected override void Awake()
		{
			base.Awake();
			
			// The listener is added once in Awake, so enabling the object again does not add
			// duplicate handlers.
			_buttonSettings.onClick.AddListener(_gameSettingsTopSubview.Show);
		}

		protected override void ProcessKeysInput()
		{
			if (Input.GetKeyDown(KeyCode.G))
			{
				_gameSettingsTopSubview.Show();
			}
		}
	}
}
