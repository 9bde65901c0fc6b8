/*
 * Each value equals the interval count in its name: 1, 5, 11 or 19.
 */
namespace SelviVio.Core.Systems.Communication.Model.Enumerations
{
	public enum RequestPermanentlyKind
	{
		EveryInterval					= 1,
		Every5ThInterval				= 5,
		Every11ThInterval				= 11,
		Every19ThInterval				= 19
	}
}
