/*
 * Contract for showing, hiding and swapping BaseScreen screens, either by instance or by screen
 * type.
 */
namespace PrinoNo.AssFramework.App.Screens.ScreensManager
{
    public interface IScreensManager
    {
        void Init();

        void HideAll();
        
        void Show<T>() where T : BaseScreen;
        void Hide<T>() where T : BaseScreen;
        
        void Change(BaseScreen from, BaseScreen to);
        void ChangeTo<T>(BaseScreen from) where T : BaseScreen;
    }
}
