/*
 * Holds actions each bound to a key combination and, every Update, invokes those whose combination
 * InputUtil.IsKeysShortcutDown reports as pressed. Actions are checked in the order they were
 * added and cannot be removed.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace PrinoNo.AssFramework.App.Modules.Debug.Components
{
    public class ShortcutActionsHelper : MonoBehaviour
    {
        /// <summary>
        /// Calling Add from inside an invoked action changes this list during the foreach, which
        /// makes List enumeration throw.
        /// </summary>
        private readonly List<ShortcutAction> _shortcutActions = new List<ShortcutAction>();


        public void Add(Action action, KeyCode[] keyCodes)
        {
            _shortcutActions.Add(new ShortcutAction(action, keyCodes));
        }

        private void Update()
        {
            foreach (ShortcutAction shortcutAction in _shortcutActions)
            {
                shortcutAction.InvokeIfKeysShortcutDown();
            }
        }


        private class ShortcutAction
        {
            public Action Action { get; }
            public KeyCode[] KeyCodes { get; }

            
            public ShortcutAction(Action action, KeyCode[] keyCodes)
            {
                Action = action;
                KeyCodes = keyCodes;
            }

            public void InvokeIfKeysShortcutDown()
            {
                if (InputUtil.IsKeysShortcutDown(KeyCodes))
                {
                    Action.Invoke();
                }
            }
        }
    }
}
