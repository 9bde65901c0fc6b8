/*
 * When the trigger conditions hold, enables the NavMesh agent and sends it to the last point
 * stored in the trigger holder's data.
 */
using SelviVio.Core.Systems.Triggering.Components;
using UnityEngine;
using UnityEngine.AI;

namespace SelviVio.App.Modules.Character.Components.My
{
    public class NavMeshMover : BaseTriggerHandler
    {
        [SerializeField]
        private NavMeshAgent _navMeshAgent;
        
        protected override void HandleConditionsRespected()
        {
            _navMeshAgent.enabled = true;
            _navMeshAgent.SetDestination(_triggerHolder._data.LastPoint);
        }
    }
}
