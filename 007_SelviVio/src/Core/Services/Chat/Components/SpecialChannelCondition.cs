/*
 * A condition that holds while the chat service reports a special channel. It is re-evaluated each
 * time the service raises its special-channel state event.
 */
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Services.Chat.Components
{
    public class SpecialChannelCondition : BaseCondition
    {
        protected override void AddHandlersImpl() 
            => ChatService.OnSpecialChannelStateChanged += UpdateStateImpl;

        protected override void RemoveHandlersImpl()
            => ChatService.OnSpecialChannelStateChanged -= UpdateStateImpl;

        protected override bool IsConditionRespected() 
            => ChatService.IsSpecialChannelPresent;
    }
}
