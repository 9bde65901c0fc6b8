using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace PrinoNo.CoreLib.Components.Activators
{
    /// <summary>
    /// Switches two groups of objects in opposite directions: performing the action shows the
    /// first group and hides the second, reversing it does the opposite.
    /// </summary>
    public class ActionGameObjectsActivator : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _gameObjectsToActivate = new List<GameObject>();
        [SerializeField] private List<GameObject> _gameObjectsToDeactivate = new List<GameObject>();

        public void PerformActivateDeactivate(bool toActivate)
        {
            _gameObjectsToActivate.SetState(toActivate);
            _gameObjectsToDeactivate.SetState(!toActivate);
        }
    }
}
