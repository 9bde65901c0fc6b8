/*
 * Kinds of activity: default or presentation.
 */
namespace SelviVio.Activities.Model.Enumerations
{
	public enum ActivityKind { Default, Presentation }
}
