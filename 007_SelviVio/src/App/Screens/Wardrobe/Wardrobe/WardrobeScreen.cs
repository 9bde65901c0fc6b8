/*
 * Shows the wardrobe popup on start. When the wardrobe module reports exit with the chosen avatar
 * data, the screen hides itself, stores that data for the current user and loads the next scene.
 */
using SelviVio.App.Apps;
using SelviVio.App.Screens.Wardrobe.Popups;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe;

namespace SelviVio.App.Screens.Wardrobe.Wardrobe
{
    public class WardrobeScreen : BaseWardrobeScreen
    {
        private void OnEnable()
        {
            WardrobeModule.OnExitWardrobeMode += ExitWardrobeHandler;
        }

        private void OnDisable()
        {
            WardrobeModule.OnExitWardrobeMode -= ExitWardrobeHandler;
        }

        private void Start()
        {    
            // Relies on WardrobePopups.Awake having already filled the static popup property.
            WardrobePopups.Wardrobe.Show();
        }

        private void ExitWardrobeHandler(Libs.WardrobeLib.Modules.Wardrobe.Model.Data.AvatarCustomizationData data)
        {
            Hide();

            UsersModel.PrepareCurrent(data);
            BaseSelviVioApp.LoadContentToNextScene();
        }
    }
}
