/*
 * Runs an app's startup sequence. On Start it records its concrete type as existing, makes sure a
 * ThreadHelper instance exists, and calls the subclass's PrepareApp. It then finds and initializes
 * a screens manager among its children and calls LaunchApp. Each screens manager is stored in a
 * static map keyed by the concrete app type, so other code can fetch it by type.
 */
#region
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.App.Screens.ScreensManager;
using PrinoNo.CoreLib.Components.Helpers;
#endregion

namespace PrinoNo.AssFramework.App
{
    public abstract class BaseApp : MonoBehaviour
    {
        protected abstract void PrepareApp();
        protected abstract void LaunchApp();
        
        protected IScreensManager ScreensManager;
        /// <summary>
        /// Keyed by GetType(), so a subclass registers under its own type, not BaseApp.
        /// </summary>
        private static readonly Dictionary<Type, IScreensManager> ScreensManagerByAppType = new();
        
        private static readonly List<Type> ExistingAppsTypes = new();


        public static IScreensManager GetScreensManager<T>() where T : BaseApp
        {
            // The dictionary indexer throws KeyNotFoundException if no T instance has reached
            // InitScreensManager yet.
            return ScreensManagerByAppType[typeof(T)];
        }

        public static bool Exists<T>() where T : BaseApp
        {
            return ExistingAppsTypes.Contains(typeof(T));
        }
        
        
        protected virtual void Start()
        {
            // The same type is added once per instance that starts, and OnDestroy removes only one
            // occurrence.
            ExistingAppsTypes.Add(GetType());

            PrepareThreadHelper();

            // PrepareApp runs before InitScreensManager, so ScreensManager has not been assigned
            // by this class yet. LaunchApp runs after it.
            PrepareApp();

            InitScreensManager();

            LaunchApp();
        }

        protected virtual void OnDestroy()
        {
            ExistingAppsTypes.Remove(GetType());
        }
        
        
        protected virtual void InitScreensManager()
        {
            // The true argument includes inactive children. If none is found, ScreensManager is
            // null and the Init call below throws.
            ScreensManager = GetComponentInChildren<IScreensManager>(true);
            
            // A later app of the same type overwrites the earlier entry.
            ScreensManagerByAppType[GetType()] = ScreensManager;
            
            ScreensManager.Init();
        }


        private static void PrepareThreadHelper()
        {
            ThreadHelper.CreateInstanceIfNotYet();
        }
    }
}
