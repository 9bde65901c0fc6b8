/*
 * Three world part modes; KeepAsIs is 0, so a default value means KeepAsIs.
 */
namespace SelviVio.App.Modules.World.Model.Enumerations
{
	public enum WorldPartMode
	{
		KeepAsIs = 0,
		LoadRelease = 1,
		LoadOnly = 2
	}
}
