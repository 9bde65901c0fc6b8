/*
 * Six feature kinds with fixed values, numbered 0 to 5 in order.
 */
namespace SelviVio.App.Modules.Character.Model.Enumerations
{
	public enum FeatureKind
	{
		Applause = 0,
		Heart = 1,
		Smile = 2,
		Surprise = 3,
		Thinking = 4,
		Selfie = 5
	}
}
