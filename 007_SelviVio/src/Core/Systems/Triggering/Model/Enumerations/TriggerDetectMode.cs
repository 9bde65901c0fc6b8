/*
 * Four trigger detect modes: three named for physics, one for character position.
 */
namespace SelviVio.Core.Systems.Triggering.Model.Enumerations
{
	public enum TriggerDetectMode
	{
		GazePhysics,
		CharacterPhysics,
		OuterCollidersPhysics,
		CharacterPosition
	}
}
