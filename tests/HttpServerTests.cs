/*
 * Sends real requests to check what MyHttpServer is expected to do with requests it should not
 * serve, and that one failed request leaves the server running.
 */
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
            // An empty string means not even a status line was written before the connection
            // closed.
            Assert.Equal("", Server.Get("/favicon.ico"));
            Assert.Equal("", Server.Body("/?type=PING"));
        }

        [Fact]
        public void OnlyTheHotelsPageIsAnswered()
        {
            string target = "/?type=IDC&IDCtype=JL_IDR210";
            // A host that only begins with the configured address counts as foreign.
            Assert.Equal("", Server.Get(target, "http://pms.hotel.test.other.example/"));
            Assert.Equal("", Server.Get(target, null));
            Assert.StartsWith("IDCBACK(", Server.Body(target));
        }

        [Fact]
        public void UnknownOpenTagGetsEmptyDataResult()
        {
            string body = Server.Body(LockTests.Target("HLG_V8", "NONE", "0101"));
            Assert.Equal("LOCKBACK({\"resultData\":null,\"resultDesc\":null,\"resultStauts\":0})\n", body);
        }
    }
}
