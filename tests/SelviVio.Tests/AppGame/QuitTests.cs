using Xunit;

namespace SelviVio.Tests.AppGame
{
    [Collection(nameof(GameScene))]
    public class QuitTests
    {
    }
}
