using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrinoNo.UILib.Components.Helpers
{
    /// <summary>
    /// Passes on the drags over its UI element.
    /// </summary>
    public class DragHelper : MonoBehaviour, IDragHandler
    {
        public event Action<PointerEventData> OnDrag = _ => { };

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            OnDrag.Invoke(eventData);
        }
    }
}
