/*
 * Starts presentation control through PresentationsModule when the button is clicked.
 */
using PrinoNo.UILib.Components.Buttons;

namespace SelviVio.Activities.Modules.Presentations.Components.Items
{
    public class PresentationButtonItem: BaseButtonItem
    {
        protected override void HandleClick()
        {
            PresentationsModule.StartPresentationControl();
        }
    }
}
