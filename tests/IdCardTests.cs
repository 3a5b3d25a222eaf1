/*
 * Checks identity-card reads for three reader models. The six lines written to idcard.txt are
 * expected back as the card's fields, and a missing file as each model's own failure message.
 * Dispose deletes the file after every test, since xUnit builds a new instance per test.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRex.Tests
{
    public class IdCardTests : IDisposable
    {
        static readonly string[] Card = { "张三丰", "男", "汉", "19900101", "11010119900101123X", "北京市东城区景山前街4号" };

        public void Dispose()
        {
            File.Delete("idcard.txt");
        }

        [Theory]
        [InlineData("JL_IDR210", "{0}")]
        [InlineData("XZX_F200", "{0}/11010119900101123X.bmp")]
        [InlineData("HS_100UA", null)]
        public void ReadsTheCardOnTheReader(string model, string photo)
        {
            File.WriteAllLines("idcard.txt", Card);
            JObject result = Server.Jsonp("IDCBACK", "/?type=IDC&IDCtype=" + model);
            Assert.Equal(0, (int)result["resultStauts"]);
            JToken data = result["resultData"];
            Assert.Equal(Card, new[] { (string)data["Name"], (string)data["Sex"], (string)data["Nationality"],
                (string)data["Birthday"], (string)data["CardNo"], (string)data["Address"] });
            // Only JL_IDR210 and XZX_F200 are expected to give a photo path, built from the
            // current directory; HS_100UA gives null.
            Assert.Equal(photo == null ? null : string.Format(photo, Directory.GetCurrentDirectory()), (string)data["PhotoDirectory"]);
        }

        [Theory]
        [InlineData("JL_IDR210", "请放身份证！")]
        [InlineData("XZX_F200", "读取身份证失败！")]
        [InlineData("HS_100UA", "请重新放置身份证！")]
        public void NoCardGivesTheReadersMessage(string model, string message)
        {
            File.Delete("idcard.txt");
            JObject result = Server.Jsonp("IDCBACK", "/?type=IDC&IDCtype=" + model);
            // Every model reports status 1 here; only the message differs.
            Assert.Equal(1, (int)result["resultStauts"]);
            Assert.Equal(message, (string)result["resultDesc"]);
        }
    }
}
