namespace SelviVio.Core.Model.Shared
{
	/// <summary>
	/// The ids of the shared server data that the admin tools edit.
	/// </summary>
	public static class ServerSharedDataAttributeType
	{
		public const int VideoStreams = 2;
		public const int WeatherSettings = 3;
		public const int SpecialObject = 4;
		public const int Sanctions = 6;
	}
}
