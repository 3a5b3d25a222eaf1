using Xunit;

namespace GartaRex.Tests
{
    public class HttpServerTests
    {
        public const string LockFields = "Path=C%3A%5CLOCK&Port=1&CoID=1&Soft=30&Version=5&HotelPwd=123456&ReaderType=1"
            + "&DBServer=127.0.0.1&DBUsername=sa&DBPassword=pw&Hall=01&FloorNO=01&Lift=01&Breakfast=0";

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
            string body = Server.Body("/?type=LOCK&Locktype=HLG_V8&OpenTag=NONE&" + LockFields
                + "&Debug=0&RoomNO=0101&BeginTime=202612131200&EndTime=202612141200&Newflag=1");
            Assert.Equal("LOCKBACK({\"resultData\":null,\"resultDesc\":null,\"resultStauts\":0})\n", body);
        }
    }
}
