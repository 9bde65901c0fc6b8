/*
 * Clickable picture answer: Set assigns sprite, tint and index and re-enables the button; a click
 * passes the stored index to the handler given to Set, and TurnOffInteract blocks further clicks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Common {
	public class PictureAnswerItem : MonoBehaviour {
		[SerializeField] private Image _image = null;
		[SerializeField] private Button _button = null;

		/// <summary>
		/// The empty delegate makes a click before Set do nothing.
		/// </summary>
		private Action<int> _handler = delegate { };

		public int Index { get; private set; }

		public void Set(Sprite sprite, Color color, int index, Action<int> handler) {
			Index = index;
			_image.sprite = sprite;
			_image.color = color;
			_image.type = Image.Type.Simple;
			_image.preserveAspect = true;
			_button.interactable = true;
			_handler = handler;
		}

		public void TurnOffInteract() {
			_button.interactable = false;
		}

		private void Awake() {
			_button.onClick.AddListener(ButtonClickHandler);
		}

		private void ButtonClickHandler() {
			_handler?.Invoke(Index);
		}
	}
}
