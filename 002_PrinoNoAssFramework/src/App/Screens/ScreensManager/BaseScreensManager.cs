/*
 * Collects every BaseScreen under this object on Init, including inactive ones, and shows, hides
 * or swaps screens by type. Init must run first, because every other method reads the Screens
 * array that it fills.
 */
#region
using System;
using System.Linq;
using UnityEngine;
using PrinoNo.CoreLib.Utils;
#endregion

namespace PrinoNo.AssFramework.App.Screens.ScreensManager
{
    public abstract class BaseScreensManager : MonoBehaviour, IScreensManager
    {
        protected BaseScreen[] Screens;

        #region Life Cycle

        public virtual void Init()
        {
            Screens = GetComponentsInChildren<BaseScreen>(true);
        }

        #endregion

        #region Interface handling methods

        public virtual void HideAll()
        {
            Array.ForEach(Screens, s =>
            {
                // Unity's null check skips screens destroyed after Init.
                if (s != null) s.Hide();
            });
        }

        public virtual void Show<T>() where T : BaseScreen
        {
            Get<T>().Show();
        }

        public virtual void Hide<T>() where T : BaseScreen
        {
            Get<T>().Hide();
        }

        public virtual void Change(BaseScreen from, BaseScreen to)
        {
            // Hides the old screen before showing the new one.
            from.Hide();
            to.Show();
        }

        public virtual void ChangeTo<T>(BaseScreen from) where T : BaseScreen
        {
            Change(from, Get<T>());
        }

        #endregion

        protected BaseScreen Get<T>() where T : BaseScreen
        {
            // Returns the first screen that is a T or derives from T. With no match it returns
            // null, and Show, Hide and ChangeTo then throw NullReferenceException.
            return Array.Find(Screens, s => s is T) as T;
        }
    }
}
