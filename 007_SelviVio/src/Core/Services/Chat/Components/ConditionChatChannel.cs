/*
 * Keeps the chat service subscribed to the configured channel while the required
 * ConditionsContainer reports its conditions as respected, and unsubscribes when they are not.
 */
using SelviVio.Core.Services.Chat.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Components.Conditions;

namespace SelviVio.Core.Services.Chat.Components
{
    [RequireComponent(typeof(ConditionsContainer))]
    public class ConditionChatChannel : BaseConditionsHandler
    {
        [SerializeField] private MetaVisibleChannel _channel;
        
        protected override void HandleState()
        {
            if (_conditions.AreRespected)
            {
                ChatService.Subscribe(_channel);   
            }
            else
            {
                ChatService.Unsubscribe(_channel);   
            }
        }
    }
}
