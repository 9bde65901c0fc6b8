/*
 * Parses TSV text and adds each row with at least two cells to the table, keyed by its first cell;
 * rows with a single cell are skipped.
 */
using SelviVio.Core.Modules.Localization.Model.Data;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Core.Modules.Localization.Model.Utils
{
    public static class LocalizationUtil
    {
        public static void LoadLocalizationTo(LocalizationTable localizationTable, string text)
        {
            foreach (var row in text.ParseTsv())
                if (row.Length > 1)
                {
                    var id = row[0];
                    localizationTable.AddLocalizationRow(id, row);
                }
        }
    }
}
