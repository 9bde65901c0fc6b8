using System.Collections.Generic;
using SelviVio.Activities.Model.Enumerations;

namespace SelviVio.Activities.Model.Interfaces
{
	public interface IActivityEntityWithScoreboard : IActivityEntity
	{
		bool						UseTeams { get; }
		int							NumScores { get; }
		int							NumRowsToShow { get; }
		/// <summary>
		/// One entry per score column.
		/// </summary>
		IList<ScoreKind>			ScoreKinds { get; } // Must be same size as numColumns.
		IList<int>					Visual2ScoreMultipliers { get; } // Must be same size as numColumns.
		IEnumerable<int>			TeamsPlayerRoles { get; }
		bool						ToResetScoreboard { get; }
	}
}
