using Xunit;

namespace Tests
{
    public class SerializerTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.NotNull(com.syvefen.fra.network.gameserver.GameSerializer.Instance);
        }
    }
}
