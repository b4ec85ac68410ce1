using System.Net;
using WebApiStub;
using Xunit;

namespace NetRobotApi.Tests
{
    // RobotApi keeps its last reply in one static field, so all its tests stay in this one class and run one at a time.
    public class RobotApiTests
    {
        static RobotApiTests()
        {
            // The static constructor runs once, before the first test, so the listener thread is
            // not started twice on port 18118.
            WebApiServer.Start(18118);
            // With the proxy set, the real service hosts in RobotApi's URLs reach the stub, which
            // drops the host from the proxied URL and answers by path and query.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:18118");
        }

        [Fact]
        public void GetReadsThePageInTheGivenEncoding()
        {
            Assert.Equal("你好", RobotApi.get("http://api.liqwei.com/security/?base64decode=xOO6ww==", "gb2312"));
        }

        [Fact]
        public void ChaipListsTheRowsOfTheInfoTable()
        {
            // The stub reads the address as a big-endian number: 202·16777216 + 106·65536 + 0·256
            // + 20 = 3395944468.
            Assert.Equal("IP地址：202.106.0.20\n数字地址：3395944468\n归属地：北京市 联通\n", RobotApi.chaip("202.106.0.20"));
        }

        [Fact]
        public void SfzListsTheRowsOfTheCard()
        {
            // In the stub, the 17th digit '2' is even, so the sex is 女; digits 7 to 14 give
            // 19491231; and prefix 11 maps to 北京.
            Assert.Equal("您好，您所查询的身份证“11010519491231002X”的信息为\n性别：女\n出生日期：1949年12月31日\n发证地：北京 110105", RobotApi.sfz("11010519491231002X"));
        }

        [Fact]
        public void Upto18GivesTheNumberAfterTheMarker()
        {
            // After 19 is inserted, the stub's weighted sum for 11010519491231002 is 167, and 167
            // % 11 = 2 picks 'X' from "10X98765432".
            Assert.Equal("您好，您所查询的身份证“110105491231002”升级后的号码为：\n11010519491231002X", RobotApi.upto18("110105491231002"));
        }

        [Fact]
        public void TqNamesWhatWasAskedForOrItsSentenceForNoInformation()
        {
            string forecast = "今天：晴，-6℃~3℃，北风3级\n明天：多云，-5℃~4℃，微风\n后天：晴，-7℃~2℃，北风2级";
            Assert.Equal("以下是城市“北京”的72小时天气预报\n\n" + forecast, RobotApi.tq("city", "北京"));
            // This only passes when the stub's phone geocoding of this number yields a place
            // containing 北京.
            Assert.Equal("以下是手机“13800138000”归属地的72小时天气预报\n\n" + forecast, RobotApi.tq("mobile", "13800138000"));
            Assert.Equal("以下是IP“202.106.0.20”归属地的72小时天气预报\n\n" + forecast, RobotApi.tq("ip", "202.106.0.20"));
            // 火星 is not in the stub's forecast table, so the stub answers 没有合适的信息！.
            Assert.Equal("很抱歉，没有查找到“火星”的天气信息，你确定它不是在火星？", RobotApi.tq("city", "火星"));
        }

        [Fact]
        public void WhoisByDomainAndByIp()
        {
            // The stub ends its lines with "<br />\n", but only "\n" is expected here.
            Assert.Equal("以下是域名“example.com”的Whois信息\rDomain Name: EXAMPLE.COM\nRegistrar: Example Registrar\nName Server: NS1.EXAMPLE.COM\nName Server: NS2.EXAMPLE.COM",
                RobotApi.whois("domain", "example.com"));
            Assert.Equal("以下是IP“202.106.0.20”的Whois信息\rinetnum: 202.106.0.0 - 202.106.255.255\nnetname: UNICOM-BJ\ncountry: CN", RobotApi.whois("ip", "202.106.0.20"));
        }

        [Fact]
        public void ChatDropsSpacesAndRenamesTheRobot()
        {
            // The stub echoes the message with a literal backslash-r, while the expected text has
            // a real carriage return, no space, and 小X.
            Assert.Equal("你好，我是小X。你说的是“你好世界”\r我记住了，还想聊点什么？", RobotApi.chat("你好 世界"));
        }

        [Fact]
        public void Md5()
        {
            Assert.Equal("您好，您要查询的“abc”的MD5值为：\n900150983cd24fb0d6963f7d28e17f72", RobotApi.Md5("abc"));
        }

        [Fact]
        public void QQonlineOnlineAndNot()
        {
            Assert.Equal("您好，您所查询的QQ“10001”的状态为：在线", RobotApi.QQonline("10001"));
            // 99 is not in the stub's online set, so the stub answers "0".
            Assert.Equal("您好，您所查询的QQ“99”的状态为：不在线", RobotApi.QQonline("99"));
        }

        [Fact]
        public void Base64EncodesAndDecodesGb2312()
        {
            Assert.Equal("您好，您要查询的“你好”的base64 加密值为：\nxOO6ww==", RobotApi.enbase64("你好"));
            Assert.Equal("您好，您要查询的“xOO6ww==”的base64 解密值为：\n你好", RobotApi.debase64("xOO6ww=="));
            Assert.Equal("您好，您要查询的“1tC5+g==”的base64 解密值为：\n中国", RobotApi.debase64("1tC5+g=="));
        }

        [Fact]
        public void EncodeAndDecodeMakeARoundTripThroughAKey()
        {
            // XOR with the same key applied twice gives back the gb2312 bytes, so decoding the
            // base64 after the newline restores 你好.
            string encoded = RobotApi.encode("你好", "key");
            Assert.StartsWith("您好，您要查询的“你好”的异或后 base64 加密值为：\n", encoded);
            string value = encoded.Substring(encoded.IndexOf('\n') + 1);
            Assert.Equal("您好，您要查询的“" + value + "”的异或后 base64 解密值为：\n你好", RobotApi.decode(value, "key"));
        }

        [Fact]
        public void Cfs()
        {
            // The stub answers with a SHA-1 hex digest, so only its 40 lowercase hex digits are
            // checked.
            Assert.Matches("^您好，您要查询的“abc”的Cfs加密值为：\n[0-9a-f]{40}$", RobotApi.cfs("abc"));
        }

        [Fact]
        public void AlexaAndDnsTurnAwayWhatIsNoDomain()
        {
            Assert.Equal("您好，您要查询的网站“example.com”在全球Alexa排名为：1234", RobotApi.Alexa("example.com"));
            Assert.Equal("该域名不是标准域名格式！", RobotApi.Alexa("example"));
            // The stub separates name servers with "<br/>", and "\r" is expected here.
            Assert.Equal("您好，您要查询的域名“qq.com”下的DNS服务器为：\rns1.qq.com\rns2.qq.com\rns3.qq.com", RobotApi.dns("qq.com"));
            Assert.Equal("该域名不是标准域名格式！", RobotApi.dns("qq"));
        }

        [Fact]
        public void ShoujiNamesTheLabels()
        {
            // The stub sends English labels and "True", which are expected here as Chinese labels
            // and 可用.
            Assert.Equal("手机号码: 13912345678\n查询结果: 可用\n省份: 江苏省\n城市: 常州市\n隶属于: 中国移动", RobotApi.shouji("13912345678"));
        }

        [Fact]
        public void YZQQAndYZrobotFindTheNumberInTheList()
        {
            Assert.Equal("T", RobotApi.YZQQ("10001", "10001,10002,"));
            // 1000 is a prefix of 10001 but still gives F, so a number must match a whole entry of
            // the list.
            Assert.Equal("F", RobotApi.YZQQ("1000", "10001,10002,"));
            Assert.Equal("T", RobotApi.YZrobot("10002", "10001,10002,"));
            Assert.Equal("F", RobotApi.YZrobot("10003", "10001,10002,"));
        }
    }
}
