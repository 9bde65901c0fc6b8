using SelviVio.App.Screens.Common;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    /// <summary>
    /// The game-side jobs, played in the one game scene that the collection's fixture reaches;
    /// each part of this class (GameTests.*.cs) holds the tests of one area.
    /// </summary>
    [Collection(nameof(GameScene))]
    [TestCaseOrderer("SelviVio.Tests.AppGame.GameOrder", "SelviVio.Tests")]
    public partial class GameTests
    {
        private readonly GameScene _scene;

        /// <summary>Each test starts at the HUD, with whatever an earlier one left open closed.</summary>
        public GameTests(GameScene scene)
        {
            _scene = scene;
            foreach (var view in Object.FindObjectsOfType<BaseSubview>())
                if (view is BasePopupSubview || view is BaseTopSubview || view is BaseMiddleSubview)
                    view.gameObject.SetActive(false);
            Host.Frame();
        }
    }
}
