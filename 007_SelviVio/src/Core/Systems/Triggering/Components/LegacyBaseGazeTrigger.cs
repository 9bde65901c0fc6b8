/*
 * Empty abstract MonoBehaviour base for the legacy gaze trigger classes.
 */
using UnityEngine;

namespace SelviVio.Core.Systems.Triggering.Components
{
    public abstract class LegacyBaseGazeTrigger : MonoBehaviour
    {}
}
