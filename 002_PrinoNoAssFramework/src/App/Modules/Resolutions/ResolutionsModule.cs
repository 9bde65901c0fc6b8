/*
 * Builds a width-sorted list of selectable screen resolutions with display names and applies the
 * chosen one through Unity's Screen API. Init starts a coroutine on the singleton. On desktop, the
 * coroutine first requests fullscreen. It then waits two frames, gathers resolutions, picks a
 * starting index and switches to fullscreen-window mode. Until that finishes the list is empty:
 * IsFullscreen reports true, and reading Resolution throws ArgumentOutOfRangeException, because
 * the clamp yields -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.UnityBased;


namespace PrinoNo.AssFramework.App.Modules.Resolutions
{
    public class ResolutionsModule : BaseMonoModule<ResolutionsModule>
    {
        #region Fields

        /// <summary>
        /// Compares width only. List.Sort is unstable, so entries of equal width keep no guaranteed
        /// order.
        /// </summary>
        private static readonly Comparison<Vector2Int> Comparison = (lhs, rhs) => lhs.x.CompareTo(rhs.x);

        /// <summary>
        /// Static and never cleared here, so each Init call appends to it.
        /// </summary>
        private static readonly List<Vector2Int> Resolutions = new();

        #endregion

        #region Properties

        public static bool CanSwitchFullscreen => ApplicationUtil.IsDesktopCompilationPlatform;

        public static bool IsFullscreen => IsNotInit || Screen.fullScreen;

        public static int CurrentResolution { get; private set; }

        public static List<string> ResolutionsNames { get; private set; }

        /// <summary>
        /// Clamps the index into range. For example, with 5 entries, SelectResolution(9) applies
        /// entry 4, while CurrentResolution stays 9.
        /// </summary>
        public static Vector2Int Resolution => Resolutions[Mathf.Clamp(CurrentResolution, 0, LastResolution)];


        private static int LastResolution => Resolutions.Count - 1;

        private static bool IsNotInit => Resolutions.Count == 0;

        #endregion

        #region Methods

        public static void Init(Vector2Int lastResolution, int minHeight = 768, int targetHeight = 1080,
            string nameFormat = "{0} x {1}")
        {
            Instance.StartCoroutine(InitCoroutine(lastResolution, minHeight, targetHeight, nameFormat));
        }

        public static void SelectResolution(int resolution)
        {
            CurrentResolution = resolution;
            // Keeps the current fullscreen mode and changes only the size.
            Screen.SetResolution(Resolution.x, Resolution.y, Screen.fullScreenMode);
        }

        public static void SwitchToFullscreenIfCan()
        {
            // Re-applies the current resolution in borderless fullscreen-window mode.
            if (CanSwitchFullscreen) Screen.SetResolution(Resolution.x, Resolution.y, FullScreenMode.FullScreenWindow);
        }

        public static void SwitchToWindowedIfCan()
        {
            if (CanSwitchFullscreen) Screen.fullScreen = false;
        }

        #region Init

        private static void InitResolutions(int minHeight, string nameFormat)
        {
            if (ApplicationUtil.IsDesktopCompilationPlatform)
                InitResolutionsDesktop(minHeight);
            else
                InitResolutionsMobile();

            // Sorting happens before the index is chosen, so CurrentResolution refers to sorted
            // positions.
            Resolutions.Sort(Comparison);

            ResolutionsNames = Resolutions.Select(r => string.Format(nameFormat, r.x, r.y)).ToList();
        }

        private static void InitResolutionsDesktop(int minHeight)
        {
            var resolutions = Screen.resolutions;

            // Keeps every resolution at least minHeight tall, plus the last and second-to-last
            // entries regardless of height. Distinct on Vector2Int merges entries that differ only
            // in refresh rate. For example, 1280x720, 1366x768, 1920x1080@60 and 1920x1080@144
            // with minHeight 768 give 1366x768 and 1920x1080.
            var valuableResolutions = resolutions.Where(r => r.height >= minHeight)
                .Append(resolutions.Last())
                .Append(resolutions[Mathf.Max(0, resolutions.Length - 2)])
                .Select(r => new Vector2Int(r.width, r.height))
                .Distinct();

            Resolutions.AddRange(valuableResolutions);
        }

        private static void InitResolutionsMobile()
        {
            // Offers half and full of the current size. For example, 2400x1080 yields 1200x540 and
            // 2400x1080.
            Resolutions.Add(new Vector2Int(Screen.width / 2, Screen.height / 2));
            Resolutions.Add(new Vector2Int(Screen.width, Screen.height));
        }


        private static void InitCurrentResolution(Vector2Int lastResolution, int targetHeight)
        {
            // Uses the saved resolution when it matches an entry exactly.
            CurrentResolution = Resolutions.FindIndex(r => r == lastResolution);

            if (CurrentResolution < 0)
            {
                if (ApplicationUtil.IsDesktopCompilationPlatform)
                {
                    // Takes the widest aspect ratio with a 0.01 tolerance. For example, with
                    // 1366x768, 1920x1080 and 2560x1080 and a target height of 1080, the bound is
                    // about 2.36 and index1 points to 2560x1080.
                    var screenRatio = Resolutions.Max(r => r.x * 1.0f / r.y) - 0.01f;
                    var index1 = Resolutions.FindIndex(r => r.x * 1.0f / r.y >= screenRatio && r.y >= targetHeight);
                    var index2 = Resolutions.FindIndex(r => r.y >= targetHeight);

                    // The fallbacks are: the first widest-ratio entry at the target height, then
                    // the first entry at least the target height, then the last, widest entry.
                    CurrentResolution = index1 >= 0 ? index1 : index2 >= 0 ? index2 : LastResolution;
                }
                else
                {
                    CurrentResolution = LastResolution;
                }
            }
        }

        #endregion

        private static IEnumerator InitCoroutine(Vector2Int lastResolution, int minHeight, int targetHeight,
            string nameFormat)
        {
            // Requests fullscreen, then waits two frames before any Screen values are read.
            if (CanSwitchFullscreen) Screen.fullScreen = true;

            yield return null;
            yield return null;

            InitResolutions(minHeight, nameFormat);
            InitCurrentResolution(lastResolution, targetHeight);
            SwitchToFullscreenIfCan();
        }

        #endregion
    }
}
