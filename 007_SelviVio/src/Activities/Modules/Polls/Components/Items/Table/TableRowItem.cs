/*
 * Renders one results table row: the score in invariant culture, the time through
 * StringUtil.GetTimeMmSs, and the name as a localization id.
 */
using SelviVio.Core.Modules.Localization.Components.Localizers;
using System.Globalization;
using TMPro;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Table {
	public class TableRowItem : MonoBehaviour {
		[SerializeField] private TMP_Text _textScore = null;
		[SerializeField] private TMP_Text _textTime = null;
		[SerializeField] private TextProLocalizer _textName = null;

		public void Set(TableVisualizerItem.TableRowData row) {
			_textScore.text = row.Score.ToString(CultureInfo.InvariantCulture);
			_textTime.text = StringUtil.GetTimeMmSs(row.Time);
			// The name is either a badge name or a role enum name, depending on the visualizer's
			// mode.
			_textName.ChangeId(row.Name);
		}
	}
}
