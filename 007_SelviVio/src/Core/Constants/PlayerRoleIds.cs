/*
 * Integer ids for player roles, numbered 1 to 11 without gaps; the first eight names end in Admin,
 * and the last three follow them.
 */
namespace SelviVio.Core.Constants
{
	public static class PlayerRoleIds
	{
		// default roles
		public const int SanctionsAdmin = 1;
		public const int PlayerRolesAdmin = 2;
		public const int WeatherAdmin = 3;
		public const int SpecialObjectsAdmin = 4;
		public const int ActivitiesAdmin = 5;
		public const int PresentationsAdmin = 6;
		public const int VideoStreamsAdmin = 7;
		public const int SuperAdmin = 8;
		public const int Speaker = 9;
		public const int WantsAsk = 10;
		public const int Ask = 11;
	}
}
