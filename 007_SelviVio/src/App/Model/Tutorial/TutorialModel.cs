/*
 * Keeps registered tutorial pages sorted by Priority. It builds the subset whose Conditions
 * currently hold and points CurrentIndex at the first page in that subset not yet shown. The
 * available list and the index are rebuilt on every registration and whenever any registered
 * page's conditions raise OnStateChanged. OnWantShowPage fires only when a rebuild finds an
 * unshown page, and the navigation methods just move the index within the available list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.App.Model.Tutorial.Interfaces;

namespace SelviVio.App.Model.Tutorial {
    public static class TutorialModel {
        public static event Action OnWantShowPage = () => { };

        /// <summary>
        /// Equals -1 when no page is available.
        /// </summary>
        public static int MaxIndex => AvailablePages.Count - 1;
        public static int CurrentIndex { get; private set; }

        public static ITutorialPage CurrentPage {
            get {
                if (!HasCurrentPage) {
                    return null;
                }

                return AvailablePages[CurrentIndex];
            }
        }

        /// <summary>
        /// Also false while CurrentIndex is -1, which a rebuild sets when every available page was
        /// already shown.
        /// </summary>
        public static bool CanGoNext => CurrentIndex < MaxIndex && CurrentIndex >= 0;
        public static bool CanGoPrev => CurrentIndex > 0;

        private static bool HasCurrentPage => CurrentIndex >= 0 && CurrentIndex < AvailablePages.Count;

        private static readonly Comparison<ITutorialPage> Comparison = (x, y) => x.Priority.CompareTo(y.Priority);
        private static readonly Predicate<ITutorialPage> IsNotYetShown = x => !x.WasShown;

        private static readonly List<ITutorialPage> Pages = new List<ITutorialPage>();
        private static readonly List<ITutorialPage> AvailablePages = new List<ITutorialPage>();
        /// <summary>
        /// Deferred query over Pages, so each enumeration reflects the current Pages order and each
        /// page's current conditions.
        /// </summary>
        private static readonly IEnumerable<ITutorialPage> AvailablePagesLinq = Pages.Where(p => p.Conditions.AreRespected);

        public static void RegisterPage(ITutorialPage page) {
            Pages.Add(page);
            // List.Sort is not stable, so pages with equal Priority may change relative order on
            // each registration.
            Pages.Sort(Comparison);
            page.Conditions.OnStateChanged += UpdateAvailablePages;
            UpdateAvailablePages();
        }
        
        public static void UnregisterPage(ITutorialPage page) {
            // Unregistering drops the page from AvailablePages too, without moving to another page.
            Pages.Remove(page);
            page.Conditions.OnStateChanged -= UpdateAvailablePages;
            AvailablePages.Remove(page);
        }

        /// <summary>
        /// No range check here; CanGoNext and CanGoPrev tell whether a step stays inside the
        /// available list.
        /// </summary>
        public static void GoNextPage() {
            CurrentIndex++;
        }

        public static void GoPrevPage() {
            CurrentIndex--;
        }

        public static void ResetPage() {
            CurrentIndex = 0;
        }

        private static void UpdateAvailablePages() {
            AvailablePages.Clear();
            AvailablePages.AddRange(AvailablePagesLinq);
            // FindIndex returns -1 when all are shown, which leaves CurrentPage null and raises no
            // event.
            CurrentIndex = AvailablePages.FindIndex(IsNotYetShown);
            if (CurrentIndex >= 0) {
                OnWantShowPage();
            }
        }
    }
}
