
/*
 * Account update screen whose next step goes to the profile photo screen.
 */
namespace SelviVio.App.Screens.Launching.EditInfo
{
    public class EditInfoScreen : BaseUpdateAccountScreen
    {
        protected override void GoNextScreen() => this.Go<SelviVio.App.Screens.Launching.Profile.ProfilePhotoScreen>();
    }
}
