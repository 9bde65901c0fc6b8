/*
 * Three trigger kinds, numbered 0 to 2 in the order written.
 */
namespace SelviVio.Core.Systems.Triggering.Model.Enumerations
{
	public enum TriggerKind
	{
		UserAction,
		OneAtOnce,
		ManyAtOnce
	}
}
