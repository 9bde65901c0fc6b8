/*
 * Maps a string id to its TSV row, where cell 0 is the id and cell n+1 holds language n.
 */
using System.Collections.Generic;

namespace SelviVio.Core.Modules.Localization.Model.Data
{
    public class LocalizationTable
    {
        private readonly Dictionary<string, string[]> _localizationRowById = new Dictionary<string, string[]>();


        public string GetLocalization(string id, int localizationId)
        {
            if (_localizationRowById.ContainsKey(id))
            {
                var row = _localizationRowById[id];
                var index = localizationId + 1;
                // In a row of three cells, language 1 reads cell 2 and language 5 falls back to
                // cell 1; an unknown id returns the id itself.
                return row[index < row.Length ? index : 1];
            }

            return id;
        }

        public void AddLocalizationRow(string id, string[] row) =>
            _localizationRowById[id] = row;
    }
}
