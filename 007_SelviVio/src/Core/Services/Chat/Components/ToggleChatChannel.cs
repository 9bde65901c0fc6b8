/*
 * Binds a UI toggle to a subscription to one chat channel. On enable, the toggle is set from the
 * current subscription before the listener is added, so that initial value does not subscribe or
 * unsubscribe anything. Afterwards, turning it on subscribes and turning it off unsubscribes.
 */
using SelviVio.Core.Services.Chat.Model.Data;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Core.Services.Chat.Components
{
    public class ToggleChatChannel : MonoBehaviour
    {
        [SerializeField] private MetaVisibleChannel _channel;
        [SerializeField] private Toggle _toggle;

        private void OnEnable()
        {
            _toggle.isOn = ChatService.IsSubscribedTo(_channel);
            _toggle.onValueChanged.AddListener(ToggleHandler);
        }

        private void OnDisable() 
            => _toggle.onValueChanged.RemoveListener(ToggleHandler);

        private void ToggleHandler(bool value)
        {
            if (value)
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
