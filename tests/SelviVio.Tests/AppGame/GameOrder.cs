using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("SelviVio.Tests.AppGame.GameLast", "SelviVio.Tests")]

namespace SelviVio.Tests.AppGame
{
    /// <summary>
    /// The game tests share one scene, so they run in a fixed order, as named, with the quit last,
    /// as it ends the session.
    /// </summary>
    public class GameOrder : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
            testCases
                .OrderBy(t => t.TestMethod.Method.Name == nameof(GameTests.QuittingSaysGoodbyeLeavesTheRoomThenDisconnectsAndQuits))
                .ThenBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }

    /// <summary>
    /// The game scene comes last in the run: it leaves GameApp's static handlers behind (the game
    /// never leaves its last scene), which other tests must not meet. The others keep their order.
    /// </summary>
    public class GameLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            new DefaultTestCollectionOrderer().OrderTestCollections(testCollections).OrderBy(c => c.DisplayName == nameof(GameScene));
    }
}
