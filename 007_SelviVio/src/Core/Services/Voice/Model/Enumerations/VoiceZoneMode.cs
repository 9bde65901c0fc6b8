/*
 * Three voice zone modes, numbered 0 to 2 in the order written.
 */
namespace SelviVio.Core.Services.Voice.Model.Enumerations
{
	public enum VoiceZoneMode
	{
		Speakers,
		SpeakersAndNearby,
		All
	}
}
