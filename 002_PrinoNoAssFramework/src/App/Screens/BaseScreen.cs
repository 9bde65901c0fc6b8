using UnityEngine;
using PrinoNo.AssFramework.App.Screens.ScreensManager;

namespace PrinoNo.AssFramework.App.Screens
{
    /// <summary>
    /// A screen is shown while its object is active; moving on goes through the screens manager,
    /// which hides this screen and shows the next.
    /// </summary>
    public abstract class BaseScreen : MonoBehaviour
    {
        protected abstract IScreensManager ScreensManager { get; }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected void Go<T>() where T : BaseScreen
        {
            ScreensManager.ChangeTo<T>(this);
        }
    }
}
