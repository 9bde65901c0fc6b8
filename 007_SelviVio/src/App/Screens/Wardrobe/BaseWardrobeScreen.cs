/*
 * Empty abstract base tying wardrobe screens to the WardrobeApp type.
 */
using SelviVio.App.Apps;
using SelviVio.App.Screens.Common;

namespace SelviVio.App.Screens.Wardrobe
{
    public abstract class BaseWardrobeScreen : BaseSelviVioScreen<WardrobeApp>
    {

    }
}
