/*
 * Checks the admin menu opened with the O key: it appears only for users holding an admin role,
 * and it holds one activate button per admin panel under a shared buttons object. That object is
 * hidden while a panel is open, and a panel-specific role shows only that panel's button. A second
 * scenario uses the debug panel's toggles to switch the culling module and the debug views,
 * putting both back before roles are cleared.
 */
using System.Linq;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.RenderingLib.Modules.Culling;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.Core.Constants;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void TheAdminKeyOpensAMenuWithAButtonPerPanelThatComesBackWhenThePanelCloses()
        {
            // With no role the key leaves the menu hidden, and granting the role alone does not
            // open it; the key must be pressed again.
            Press(KeyCode.O);
            var admin = Find<AdminParentSubview>();
            Assert.False(admin.gameObject.activeInHierarchy);

            GiveRoles(1L << PlayerRoleIds.SuperAdmin);
            Assert.False(admin.gameObject.activeInHierarchy);
            Press(KeyCode.O);
            Assert.True(admin.gameObject.activeInHierarchy);
            var buttons = (GameObject)admin.Get("_gameObjectButtons");
            var panels = admin.GetComponentsInChildren<BaseAdminSubview>(true);
            // Nine panels are found including inactive ones; every activate button is parented
            // under the same buttons object, and no panel starts open.
            Assert.Equal(9, panels.Length);
            Assert.All(panels, p => Assert.Same(buttons.transform, ((Button)p.Get("_buttonToActivateSubview")).transform.parent));
            Assert.DoesNotContain(panels, p => p.gameObject.activeSelf);

            var weather = panels.OfType<WeatherSubview>().Single();
            ((Button)weather.Get("_buttonToActivateSubview")).onClick.Invoke();
            Assert.True(weather.gameObject.activeInHierarchy);
            Assert.False(buttons.activeSelf);
            Run("click WeatherSubview._buttonBackground");
            Assert.False(weather.gameObject.activeSelf);
            Assert.True(buttons.activeSelf);

            // Escape closes the whole menu.
            Press(KeyCode.Escape);
            Assert.False(admin.gameObject.activeInHierarchy);

            // A panel's own role shows its button alone; without an admin role there is no menu.
            GiveRoles(1L << PlayerRoleIds.WeatherAdmin);
            Press(KeyCode.O);
            // With only the weather role, exactly one activate button is active and it belongs to
            // the weather panel.
            Assert.Same(weather, Assert.Single(panels, p => ((Button)p.Get("_buttonToActivateSubview")).gameObject.activeSelf));
            GiveRoles(0);
            // Clearing roles hides the open menu without any key press.
            Assert.False(admin.gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheDebugPanelSwitchesTheDebugViewsAndTheCullingModule()
        {
            GiveRoles(1L << PlayerRoleIds.SuperAdmin);
            Press(KeyCode.O);
            var debug = Find<DebugSubview>();
            ((Button)debug.Get("_buttonToActivateSubview")).onClick.Invoke();
            var culling = Find<CullingModule>();
            // Culling starts switched on, so its toggle reads on when the panel opens.
            Assert.True(((Toggle)debug.Get("_toggleCullingModule")).isOn);

            Run("off DebugSubview._toggleCullingModule");
            Assert.False(culling.enabled);
            Run("on DebugSubview._toggleFps");
            Assert.True(DebugModule.AreDebugViewsActive);

            // Both toggles are set back, so culling runs again and the debug views are off.
            Run("on DebugSubview._toggleCullingModule");
            Run("off DebugSubview._toggleFps");
            Assert.True(culling.enabled);
            Assert.False(DebugModule.AreDebugViewsActive);
            GiveRoles(0);
        }
    }
}
