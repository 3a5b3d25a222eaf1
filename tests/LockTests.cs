/*
 * Drives each lock model through LOCK requests whose query Target fills with fixed values, and
 * checks the LOCKBACK answer. The main theory makes a card, reads it, clears it and reads it
 * again; the status and room after clearing differ per model. The facts cover decoding of query
 * values, recovery after a failed start, a debug read, a missing port and a port read from an ini
 * file.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRex.Tests
{
    public class LockTests
    {
        // A LOCK request with every field MyHttpServer reads.
        public static string Target(string lockType, string openTag, string room, string debug = "0")
        {
            // Path=C%3A%5CLOCK is percent-encoded and stands for C:\LOCK.
            return "/?type=LOCK&Locktype=" + lockType + "&OpenTag=" + openTag + "&RoomNO=" + room + "&Debug=" + debug
                + "&Path=C%3A%5CLOCK&Port=1&CoID=1&Soft=30&Version=5&HotelPwd=123456&ReaderType=1&DBServer=localhost"
                + "&DBUsername=sa&DBPassword=pw&Hall=01&FloorNO=01&Lift=01&BeginTime=202612131200&EndTime=202612141200"
                + "&Newflag=1&Breakfast=0";
        }

        static JObject Lock(string lockType, string openTag, string room)
        {
            return Server.Jsonp("LOCKBACK", Target(lockType, openTag, room));
        }

        // MK, RK, XK, RK on the one card lying on the encoder.
        [Theory]
        [InlineData("Adel_FH335", "0101", 18, "")]
        [InlineData("Adel_V75", "0102", 18, "")]
        [InlineData("Aierj_proUSB_V9", "0103", 1, "")]
        [InlineData("HongZhiAn", "0104", 1, "")]
        [InlineData("proUSB_V9", "010203", 1, "\0\0\0\0\0\0")]
        [InlineData("BaLing_V10", "010200101", -3, "")]
        [InlineData("BenZhi_V10", "01020101", -5, "00000000")]
        [InlineData("Btlock57L", "0105", 0, "0000")]
        [InlineData("Btlock57L_DB", "0106", 15, "")]
        [InlineData("HLG_V8", "0107", 1, "")]
        [InlineData("JinWei_V98", "0108", 1, "")]
        [InlineData("KeXing_200601", "201203", 0, "0")]
        [InlineData("OuBiTe_V1", "011203", -9, "")]
        [InlineData("TongChuang_V36", "0109", 7, "")]
        [InlineData("YangGe_V33", "0110", -3, "")]
        public void MakeReadClearRead(string lockType, string room, int clearedStatus, string clearedRoom)
        {
            // Each read sees what the step before it wrote, so the four steps must keep this
            // order; tests in the assembly run one at a time.
            Assert.Equal(0, (int)Lock(lockType, "MK", room)["resultStauts"]);

            JObject read = Lock(lockType, "RK", "");
            Assert.Equal(0, (int)read["resultStauts"]);
            Assert.Equal(room, (string)read["resultData"]["RoomNO"]);

            Assert.Equal(0, (int)Lock(lockType, "XK", "")["resultStauts"]);

            JObject cleared = Lock(lockType, "RK", "");
            // For BenZhi_V10, the read after clearing is expected to give -5 and room "00000000".
            Assert.Equal(clearedStatus, (int)cleared["resultStauts"]);
            Assert.Equal(clearedRoom, (string)cleared["resultData"]["RoomNO"]);
        }

        [Fact]
        public void ValuesReachTheLockDecoded()
        {
            // The new EndTime carries a percent-encoded space and colon, and the answer must hold
            // them decoded.
            string target = Target("Adel_FH335", "MK", "0101").Replace("EndTime=202612141200", "EndTime=2026-12-14%2012%3A00");
            Assert.Equal("2026-12-14 12:00", (string)Server.Jsonp("LOCKBACK", target)["resultData"]["EndTime"]);
        }

        // The encoder's port is closed again whatever fails after it opened, so the next card can be made.
        [Fact]
        public void BaLingReportsAFailedInitAndClosesThePort()
        {
            // An empty Path makes BaLing_V10 fail its start with -10.
            JObject noSoftware = Server.Jsonp("LOCKBACK", Target("BaLing_V10", "MK", "010200101").Replace("Path=C%3A%5CLOCK", "Path="));
            Assert.Equal(-10, (int)noSoftware["resultStauts"]);
            // A status line with an empty body is expected for the shorter room, and the normal
            // card after it must still succeed.
            Assert.Equal("", Server.Body(Target("BaLing_V10", "MK", "0102")));
            Assert.Equal(0, (int)Lock("BaLing_V10", "MK", "010200101")["resultStauts"]);
        }

        [Fact]
        public void YangGeDebugShowsTheRawRoom()
        {
            Lock("YangGe_V33", "MK", "0111");
            // Debug=1 on a read is expected to give status 999 with the raw room number in the
            // message.
            JObject read = Server.Jsonp("LOCKBACK", Target("YangGe_V33", "RK", "", "1"));
            Assert.Equal(999, (int)read["resultStauts"]);
            Assert.Equal("调试模式：锁号：0111", (string)read["resultDesc"]);
        }

        [Fact]
        public void BenZhiReportsTheDriverThatWasNotMade()
        {
            JObject result = Server.Jsonp("LOCKBACK", Target("BenZhi_V10", "MK", "01020101").Replace("&Port=1&", "&Port=&"));
            Assert.Equal(-2, (int)result["resultStauts"]);
            Assert.Equal("打开串口错误", (string)result["resultDesc"]);
        }

        [Fact]
        public void BenZhiTakesThePortFromLockConfigIni()
        {
            string ini = "D:\\SYS\\DoorLock\\LockConfig.ini";
            // The file has a comment line, a SYS section and spaces around the key and value; the
            // port must come back trimmed. WriteAllText needs the directory to exist already.
            File.WriteAllText(ini, "; lock\n[SYS]\n Port = COM7 \n");
            try
            {
                Assert.Equal("COM7", (string)Lock("BenZhi_V10", "MK", "01020101")["resultData"]["Port"]);
            }
            finally
            {
                File.Delete(ini);
            }
        }
    }
}
