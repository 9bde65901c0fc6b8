/*
 * Checks the display at start-up, where the listed resolutions and fullscreen 1920x1080 are
 * chosen, and the game settings panel opened with G. The panel's camera toggle and its resolution,
 * vegetation-level and language choices take effect at once and are kept in GameSettingsData,
 * stored in PlayerPrefs under its key. For an admin, the panel's admin button leads on to the
 * admin menu.
 */
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.Resolutions;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.App.Screens.Game.Gameplay.Subviews.GameSettings;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using UnityEngine;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void TheStartGoesFullscreenAtTheWidest1080ModeAmongTheTallOnes()
        {
            Assert.Equal(new[] { "1024 x 768", "1920 x 1080", "2560 x 1440" }, ResolutionsModule.ResolutionsNames);
            Assert.Equal(new Vector2Int(1920, 1080), ResolutionsModule.Resolution);
            Assert.True(Screen.fullScreen);
        }

        [Fact]
        public void TheSettingsKeyOpensThePanelWhoseChoicesApplyAndAreKept()
        {
            var settings = LocalModel.GetOrInit<GameSettingsData>();
            // The prefs string read before any change lets the test see that a choice rewrites the
            // stored settings.
            var stored = PlayerPrefs.GetString(settings.Key);
            Press(KeyCode.G);
            Assert.True(Shown<GameSettingsTopSubview>());

            // Turning third person off sets both the default and the current camera mode to first
            // person.
            Run("off GameSettingsTopSubview._toggleThirdPerson");
            Assert.Equal(CameraMode.FirstPerson, CamerasModule.DefaultMode);
            Assert.Equal(CameraMode.FirstPerson, CamerasModule.CurrentMode);
            Run("on GameSettingsTopSubview._toggleThirdPerson");
            Assert.Equal(CameraMode.ThirdPerson, CamerasModule.CurrentMode);

            // Index 2 is 2560 x 1440; choosing it resizes the screen and records it as the last
            // resolution, and index 1 then brings back 1920 x 1080.
            Run("choose GameSettingsTopSubview._dropdownScreenResolution 2");
            Assert.Equal((2560, 1440), (Screen.width, Screen.height));
            Assert.Equal(new Vector2Int(2560, 1440), settings.LastResolution);
            Run("choose GameSettingsTopSubview._dropdownScreenResolution 1");

            // Vegetation level 2 keeps special objects 1 and 2, and the stored settings string
            // changes.
            Run("choose GameSettingsTopSubview._dropdownVegetationLevel 2");
            Assert.Equal(new[] { 1, 2 }, settings.SpecialObjectLocalIds);
            Assert.NotEqual(stored, PlayerPrefs.GetString(settings.Key));

            // The panel's language choice names the levels anew while the panel is open.
            Run("choose LocalizationDropdownHelper._dropdown 1");
            Assert.Equal("Рівень 1", ((TMPro.TMP_Dropdown)Find<GameSettingsTopSubview>().Get("_dropdownVegetationLevel")).options[0].text);
            // Language index 0 is chosen again.
            Run("choose LocalizationDropdownHelper._dropdown 0");

            GiveRoles(1L << PlayerRoleIds.SuperAdmin);
            // For an admin, the admin button closes the settings panel and opens the admin menu.
            Run("click GameSettingsTopSubview._buttonAdmin");
            Assert.False(Shown<GameSettingsTopSubview>());
            Assert.True(Shown<AdminParentSubview>());
            GiveRoles(0);
        }
    }
}
