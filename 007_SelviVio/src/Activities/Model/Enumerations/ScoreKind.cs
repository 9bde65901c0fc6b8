/*
 * How a score column is shown: as a number or as a time.
 */
namespace SelviVio.Activities.Model.Enumerations
{
	public enum ScoreKind { Default, Time }
}
