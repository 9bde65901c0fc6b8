/*
 * Shows one team's chosen figure: the sprite with a tint and preserved aspect ratio, with the team
 * name given as a localization id.
 */
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using UnityEngine.UI;


namespace SelviVio.Activities.Modules.Polls.Components.Items.FigureColor {
	public class FigureColorItem : MonoBehaviour {
		[SerializeField] private Image					_image		= null;
		[SerializeField] private TextProLocalizer		_textName	= null;

		public void Set(Sprite sprite, Color color, string teamName) {
			_image.sprite = sprite;
			_image.color = color;
			_image.type = Image.Type.Simple;
			_image.preserveAspect = true;
			_textName.ChangeId(teamName);
		}
	}
}
