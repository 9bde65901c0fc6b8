/*
 * Shows or hides the object of each component, calling SetActive only where that object's own
 * state differs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class ComponentUtil
    {
        public static void SetGameObjectsState<T>(this IEnumerable<T> components, bool state) where T : Component
        {
            foreach (var component in components)
                component.gameObject.ChangeStateIfNeed(state);
        }
    }
}
