using Xunit;

namespace GartaRex.Tests
{
    public class HttpServerTests
    {
        [Fact]
        public void OtherTypeGetsEmptyAnswer()
        {
            Assert.Equal("", Server.Body("/?type=PING"));
        }

        [Fact]
        public void RequestWithoutQueryEndsAloneAndServerGoesOn()
        {
            Assert.Equal("", Server.Get("/favicon.ico"));
            Assert.Equal("", Server.Body("/?type=PING"));
        }

        [Fact]
        public void UnknownOpenTagGetsEmptyDataResult()
        {
            string body = Server.Body(LockTests.Target("HLG_V8", "NONE", "0101"));
            Assert.Equal("LOCKBACK({\"resultData\":null,\"resultDesc\":null,\"resultStauts\":0})\n", body);
        }
    }
}
