/*
 * Component deriving from the legacy gaze trigger base with no members.
 */
namespace SelviVio.Core.Systems.Triggering.Components
{
    public class LegacyNonRayGazeTrigger : LegacyBaseGazeTrigger
    {}
}
