using UnityEngine;

namespace PrinoNo.CoreLib.Components.Conditions
{
    /// <summary>
    /// Reacts to the ConditionsContainer on its object: HandleState runs on each change of its
    /// result, and by default calls HandleConditionsRespected when all conditions hold.
    /// </summary>
    [RequireComponent(typeof(ConditionsContainer))]
    public abstract class BaseConditionsHandler : MonoBehaviour
    {
        protected ConditionsContainer _conditions;

        protected virtual void Awake()
        {
            _conditions = GetComponent<ConditionsContainer>();
            _conditions.OnStateChanged += HandleState;
        }

        protected virtual void HandleState()
        {
            if (_conditions.AreRespected)
                HandleConditionsRespected();
        }

        protected virtual void HandleConditionsRespected()
        {
        }
    }
}
