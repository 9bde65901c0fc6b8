/*
 * Runs a presentation activity. When the activity starts running, it downloads the slides text
 * from the configured URL, makes one slide from each non-empty trimmed line, and passes the slides
 * and the control role to PresentationsModule. A failed download is retried after a set interval
 * while the activity is still running, and finishing the activity notifies the module.
 */
using System.Linq;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Modules.Presentations.Model.Data;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Modules.Loadings;
using UnityEngine;
using UnityEngine.Networking;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Presentations.Entities
{
    public class PresentationActivity : ActivityWithSettings<PresentationSettingsData>
    {
        [PlayerRoleEnum] [SerializeField] private int _playerRoleForControl;
        /// <summary>
        /// Sets the delay before a failed slides download is tried again; it is passed to
        /// CoroutinesUtil.CallAfter.
        /// </summary>
        [SerializeField] private float _tryingInterval = 3;
        
        public override ActivityKind ActivityKind => ActivityKind.Presentation;
        private bool IsRunning => ActivitiesStatesModel.GetActivityState(ActivityId) == ActivityState.Running;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            StartLoadingIfCan();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            PresentationsModule.HandlePresentationFinished(ActivityId);
        }

        private void StartLoadingIfCan()
        {
            // Nothing loads when the URL is empty, and a retry that fires after the activity
            // stopped running also ends here.
            if (IsRunning && !string.IsNullOrEmpty(Settings.SlidesUrl))
            {
                LoadingsModule.Load(
                    Settings.SlidesUrl,
                    null,
                    LoadingSuccessHandler,
                    LoadingFailHandler);
            }
        }

        private void LoadingSuccessHandler(DownloadHandler handler)
        {
            // Ignores a download that completes after the activity has stopped running.
            if (IsRunning)
            {
                // For example, "a.png\n  \r\nb.mp4\r\n" yields two slides, a.png and b.mp4: Trim
                // removes the carriage returns and the spaces, and the blank lines are dropped.
                var slides = handler.text.Split('\n')
                    .Select(s => s.Trim())
                    .Where(s => s.Length > 0)
                    .ToArray();
                PresentationsModule.HandlePresentationLoaded(ActivityId, _playerRoleForControl, slides);
            }
        }

        private void LoadingFailHandler()
        {
            if (IsRunning)
            {
                CoroutinesUtil.CallAfter(_tryingInterval, this, StartLoadingIfCan);
            }
        }
    }
}
