using UnityEngine;

namespace PrinoNo.CoreLib.Components.Conditions
{
    /// <summary>
    /// One condition of a ConditionsContainer on the same object. While enabled it listens to what
    /// it depends on, and each UpdateStateImpl tells the container to check again.
    /// </summary>
    public abstract class BaseCondition : MonoBehaviour
    {
        private ConditionsContainer _container;

        /// <summary>
        /// Evaluated on each read, so it is current even while the condition is disabled.
        /// </summary>
        public bool IsRespected => IsConditionRespected();

        protected abstract bool IsConditionRespected();

        protected virtual void AddHandlersImpl()
        {
        }

        protected virtual void RemoveHandlersImpl()
        {
        }

        protected void UpdateStateImpl()
        {
            if (_container == null)
                _container = GetComponent<ConditionsContainer>();

            if (_container != null)
                _container.UpdateState();
        }

        protected virtual void OnEnable()
        {
            AddHandlersImpl();
            UpdateStateImpl();
        }

        protected virtual void OnDisable()
        {
            RemoveHandlersImpl();
        }
    }
}
