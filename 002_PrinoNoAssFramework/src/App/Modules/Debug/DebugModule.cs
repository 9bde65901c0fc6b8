/*
 * Static debug hub gated by a debug level. Log and AddShortcutAction act only when the current
 * level is at or above the caller's minimum. Log forwards to LogHelper, and AddShortcutAction
 * forwards to a ShortcutActionsHelper that is created on first use and kept across scene loads.
 * The module also holds a shared list of debug view objects, registered by DebugView components,
 * and switches them all on or off together. It remembers the last state it set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.App.Modules.Debug.Components;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.UnityBased;


namespace PrinoNo.AssFramework.App.Modules.Debug
{
    public class DebugModule : BaseModule<DebugModule>
    {
        /// <summary>
        /// Static and shared by every DebugView. The same object registered twice appears twice.
        /// </summary>
        private static readonly List<GameObject> DebugViews = new();

        /// <summary>
        /// Holds the enum's default (zero) value until SetDebugLevel is called.
        /// </summary>
        private static DebugLevel _debugLevel;

        private static ShortcutActionsHelper _shortcutActionsHelper;

        public static bool AreDebugViewsActive { get; private set; }

        public static bool UseSpecialLog { get; private set; }

        private static ShortcutActionsHelper ShortcutActionsHelper
        {
            get
            {
                // The helper is a Unity component, so the overloaded == also treats a destroyed
                // helper as null, and a new one is created here.
                if (_shortcutActionsHelper == null)
                {
                    var gameObject = new GameObject($"{nameof(DebugModule)}");

                    // Keeps the helper alive across scene loads so its shortcuts persist.
                    UnityEngine.Object.DontDestroyOnLoad(gameObject);

                    _shortcutActionsHelper = gameObject.AddComponent<ShortcutActionsHelper>();
                }

                return _shortcutActionsHelper;
            }
        }


        public static void SetDebugLevel(DebugLevel debugLevel)
        {
            _debugLevel = debugLevel;
        }

        public static void SetSpecialLog(bool useSpecialLog)
        {
            UseSpecialLog = useSpecialLog;
        }

        public static void Log(string text, DebugLevel minimumDebugLevel = DebugLevel.Medium)
        {
            // With the default minimum, the message is logged only when the current level's
            // numeric value is at least Medium's.
            if (IsSuitable(minimumDebugLevel)) LogHelper.Log(text);
        }

        public static void AddShortcutAction(Action action, DebugLevel minimumDebugLevel, params KeyCode[] keyCodes)
        {
            if (IsSuitable(minimumDebugLevel)) ShortcutActionsHelper.Add(action, keyCodes);
        }

        public static void ShowHideDebugViews()
        {
            // Toggles from the stored flag, not from the objects' actual active states.
            ChangeDebugViewsState(!AreDebugViewsActive);
        }

        public static void ChangeDebugViewsState(bool areActive)
        {
            AreDebugViewsActive = areActive;

            // Views registered after this call keep their own state until the next change.
            GameObjectUtil.SetState(DebugViews, areActive);
        }

        public static void RegisterDebugViews(IEnumerable<GameObject> gameObjectsViews)
        {
            DebugViews.AddRange(gameObjectsViews);
        }

        public static void UnregisterDebugViews(List<GameObject> gameObjectsViews)
        {
            // Removes every occurrence of each given object, including duplicates.
            DebugViews.RemoveAll(gameObjectsViews.Contains);
        }


        private static bool IsSuitable(DebugLevel minimumDebugLevel)
        {
            // Compares enum values numerically, so higher-valued levels pass more messages.
            return _debugLevel >= minimumDebugLevel;
        }
    }
}
