using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class InputUtil
    {
        /// <summary>
        /// True while the mouse or the first touch is over a UI element.
        /// </summary>
        public static bool IsPointerOverGameObject
        {
            get
            {
                var eventSystem = EventSystem.current;
                if (eventSystem == null) return false;

                return Input.touchCount > 0
                    ? eventSystem.IsPointerOverGameObject(Input.GetTouch(0).fingerId)
                    : eventSystem.IsPointerOverGameObject();
            }
        }

        public static Vector2 TouchPosition => Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;

        /// <summary>
        /// True on the frame the last key of the shortcut goes down while all of them are held.
        /// </summary>
        public static bool IsKeysShortcutDown(params KeyCode[] keys)
        {
            return Array.TrueForAll(keys, Input.GetKey) && Array.Exists(keys, Input.GetKeyDown);
        }

        public static bool IsAnyKey(params KeyCode[] keys)
        {
            return Array.Exists(keys, Input.GetKey);
        }
    }
}
