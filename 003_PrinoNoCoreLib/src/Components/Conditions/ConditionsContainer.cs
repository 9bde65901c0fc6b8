using System;
using System.Linq;
using UnityEngine;

namespace PrinoNo.CoreLib.Components.Conditions
{
    /// <summary>
    /// Holds when every condition on its object holds (always, with none), and raises
    /// OnStateChanged when that result changes.
    /// </summary>
    [DisallowMultipleComponent]
    public class ConditionsContainer : MonoBehaviour
    {
        private bool? _lastState;

        public event Action OnStateChanged = () => { };

        public bool AreRespected => GetComponents<BaseCondition>().All(c => c.IsRespected);

        public void UpdateState()
        {
            var state = AreRespected;

            if (_lastState == state) return;

            _lastState = state;
            OnStateChanged.Invoke();
        }
    }
}
