using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrinoNo.UILib.Components.Helpers
{
    /// <summary>
    /// Pressed while the pointer holds its UI element down, or while SetState says so (e.g. a key);
    /// releases when disabled.
    /// </summary>
    public class PressingHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action OnStateChanged = () => { };

        public bool IsPressing { get; private set; }

        public void SetState(bool isPressing)
        {
            if (IsPressing == isPressing) return;

            IsPressing = isPressing;
            OnStateChanged.Invoke();
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            SetState(true);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            SetState(false);
        }

        private void OnDisable()
        {
            SetState(false);
        }
    }
}
