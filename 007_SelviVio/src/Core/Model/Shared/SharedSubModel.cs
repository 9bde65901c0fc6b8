namespace SelviVio.Core.Model.Shared
{
	/// <summary>
	/// The ids of the world's shared data, as their data types set them.
	/// </summary>
	public enum SharedSubModel
	{
		VideoStreams = 2,
		Weather = 3,
		SpecialObjects = 4,
	}
}
