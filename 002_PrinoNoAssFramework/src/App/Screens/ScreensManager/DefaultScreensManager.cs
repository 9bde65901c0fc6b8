/*
 * Concrete screens manager that uses BaseScreensManager's behavior unchanged.
 */
namespace PrinoNo.AssFramework.App.Screens.ScreensManager
{
    public class DefaultScreensManager : BaseScreensManager
    {
        
    }
}
