/*
 * One legend row: the swatch colour matches the pie slice of the same index through the shared
 * palette, the label is a localization id and the percent has one decimal.
 */
using SelviVio.Core.Constants;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Diagram {
	public class DiagramLegendItem : MonoBehaviour {
		[SerializeField] private Image _image = null;
		[SerializeField] private TMP_Text _textPercent = null;
		[SerializeField] private TextProLocalizer _textLegend = null;

		public void Set(string legend, int index, float percent) {
			_image.color = Colors.Palette[index % Colors.Palette.Length];
			_textLegend.ChangeId(legend);
			// percent is a fraction, so 0.125 prints as 12.5%.
			_textPercent.text = $"{percent * 100f:f1}%";
		}
	}
}
