/*
 * Base class for the app classes. It keeps a serialized debug level that each subclass pushes to
 * the debug module from its PrepareApp. It also offers a static way to show a full-screen loading
 * popup tied to content progress and then start loading the next scene.
 */
using SelviVio.App.Screens.Common.Popups;
using static SelviVio.App.Screens.Common.Popups.BasicPopups;
using SelviVio.App.Screens.Common.Popups.Loading;
using SelviVio.Core.Services.Content;
using PrinoNo.AssFramework.App;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using UnityEngine;
using Localize = SelviVio.App.Constants.LocalizationIds;

namespace SelviVio.App.Apps
{
    public abstract class BaseSelviVioApp : BaseApp
    {
        [SerializeField] private DebugLevel _debugLevel;

        // Static API

        public static void LoadContentToNextScene()
        {
            ShowContentPopup();
            ContentService.LoadToNextScene();
        }

        protected static void ShowContentPopup()
        {
            Loading.Show(
                Localize.Loading,
                ContentService.GetProgress,
                waitingTime: 5f,
                mode: LoadingPopupSubview.Mode.Full
            );
        }

        protected void SetDebugLevel()
        {
            DebugModule.SetDebugLevel(_debugLevel);
        }
    }
}
