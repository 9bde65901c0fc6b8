/*
 * Condition met when InputModule's gamer mode equals the serialized _state. It re-evaluates
 * through UpdateStateImpl whenever OnGamerModeChanged is raised.
 */
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Libs.InputLib.Modules.Input.Components
{
    public class GamerModeCondition : BaseCondition
    {
        [SerializeField] private bool _state = true;

        protected override void AddHandlersImpl() => InputModule.OnGamerModeChanged += UpdateStateImpl;
        protected override void RemoveHandlersImpl() => InputModule.OnGamerModeChanged -= UpdateStateImpl;
        protected override bool IsConditionRespected() => InputModule.IsGamerMode == _state;
    }
}
