/*
 * Hooks UpdateStateImpl to the communication system's connecting-state change event, and the
 * condition is met while CommunicationSystem.IsConnecting is true.
 */
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Systems.Communication.Components {
	public class ConnectingStateCondition : BaseCondition
	{
		protected override void AddHandlersImpl() => CommunicationSystem.OnConnectingStateChanged += UpdateStateImpl;

		protected override void RemoveHandlersImpl() => CommunicationSystem.OnConnectingStateChanged -= UpdateStateImpl;

		protected override bool IsConditionRespected() => CommunicationSystem.IsConnecting;
	}
}
