/*
 * Binds reaction buttons and keys to character features and animated reactions. It also adds a
 * toggle and previous and next scroll buttons for the reaction bar. Buttons and keys share the
 * same index-based actions, so button i and its key trigger the same feature or reaction. Keys
 * come from one shared table: features use its first entries and animated reactions the entries
 * right after them. Keys are read only while the input module reports HUD or middle UI mode.
 */
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.Character.Model.Enumerations;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Constants;
using System;
using System.Collections.Generic;
using SelviVio.Libs.InputLib.Modules.Input;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.App.Screens.Game.Gameplay.Subviews.Reactions
{
	public class ReactionsHudSubview: BaseHudSubview
	{
		[SerializeField] private List<Button>   _buttonsFeatures;
		[SerializeField] private List<Button>   _buttonsAnimatedReactions;
		[SerializeField] private Toggle     	_toggleReactions;
		[SerializeField] private Button  		_buttonNext;
		[SerializeField] private Button  		_buttonPrev;
		[SerializeField] private ScrollRect		_scrollRect;
		
		private Action<int> _actionActivateFeature;
		private Action<int> _actionActivateAnimatedReaction;

		protected override void Awake()
		{
			base.Awake();
			// InitActions must run before InitHandlers, because the handler lambdas capture the
			// action fields as they are at that moment, and those fields would still be null.
			InitActions();
			InitToggle();
			InitHandlers(_buttonsFeatures, _actionActivateFeature);
			InitHandlers(_buttonsAnimatedReactions, _actionActivateAnimatedReaction);
			InitNextPrevHandlers();
		}

		protected override void Update()
		{
			base.Update();
			
			if (InputModule.IsHudOrMiddleUiMode)
			{
				ProcessToggleKey();
				ProcessKeys(0, _buttonsFeatures.Count, _actionActivateFeature);
				// Example: with 3 feature buttons, table entries 0 to 2 activate features 0 to 2,
				// and entry 3 activates animated reaction 0.
				ProcessKeys(_buttonsFeatures.Count, _buttonsAnimatedReactions.Count, _actionActivateAnimatedReaction);
			}
		}
		
		private void InitActions()
		{
			_actionActivateFeature          = ActivateFeature;
			_actionActivateAnimatedReaction = ActivateAnimatedReaction;
		}

		private void InitToggle()
		{
			_toggleReactions.isOn = false;
		}

		private void InitNextPrevHandlers()
		{
			_buttonNext.onClick.AddListener(NextHandler);
			_buttonPrev.onClick.AddListener(PrevHandler);
		}

		private void NextHandler()
		{
			// Sets the horizontal position to -0.2, beyond the left end at 0, and the vertical
			// position to 0. PrevHandler uses 1.2, beyond the right end at 1.
			_scrollRect.normalizedPosition = Vector2.right * -0.2f;
		}

		private void PrevHandler()
		{
			_scrollRect.normalizedPosition = Vector2.right * 1.2f;
		}

		private void ProcessToggleKey()
		{
			if (Input.GetKeyDown(KeyCode.R))
			{
				_toggleReactions.isOn = !_toggleReactions.isOn;
			}
		}
		
		private static void ProcessKeys(int start, int num, Action<int> handler)
		{
			for (int i = 0; i < num; i++)
			{
				if (Input.GetKeyDown(KeyCodes.ReactionsKeys[start + i]))
				{
					handler(i);
				}
			}
		}
		
		private static void InitHandlers(IReadOnlyList<Button> buttons, Action<int> handler)
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				// Copying i into a local gives each lambda its own index. A for loop shares one
				// variable, so capturing i would make every button use the final count.
				int index = i;
				buttons[i].onClick.AddListener(() => handler(index));
			}
		}

		private static void ActivateFeature(int index)
		{
			// The index is cast straight to FeatureKind, so the order of the feature buttons must
			// match the enum's numeric values.
			CharacterModule.ActivateFeature((FeatureKind)index);
		}
		
		private static void ActivateAnimatedReaction(int index)
		{
			CharacterModule.GetMyLocalCharacter()?.ActivateAnimatedReaction(index);
		}
	}
}
