// Stand-in for the web services that NetRobotApi.RobotApi calls (tool.115.com, qq.ip138.com, api.liqwei.com,
// robot.clubv.cn, api.showji.com), which can't be reached here; not those services. It answers from a small table
// of its own, in the shape RobotApi parses, on http://*:PORT/ (8118 when no PORT is given): point http_proxy at it.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using PhoneNumbers;

namespace WebApiStub
{
    public static class WebApiServer
    {
        // The small table: a few IPs with a place, cities with a forecast, domains, and online QQ numbers.
        private static readonly Dictionary<string, string> IpPlaces = new Dictionary<string, string>
        {
            ["202.106.0.20"] = "北京市 联通",
            ["202.96.128.86"] = "广东省广州市 电信",
        };
        private static readonly Dictionary<string, string> Forecasts = new Dictionary<string, string>
        {
            ["北京"] = "今天：晴，-6℃~3℃，北风3级<br/>明天：多云，-5℃~4℃，微风<br/>后天：晴，-7℃~2℃，北风2级",
            ["上海"] = "今天：阴，4℃~10℃，东风2级<br/>明天：小雨，5℃~9℃，东风3级<br/>后天：多云，3℃~11℃，微风",
            ["广州"] = "今天：多云，12℃~21℃，微风<br/>明天：晴，13℃~23℃，微风<br/>后天：晴，14℃~24℃，东北风2级",
        };
        private static readonly Dictionary<string, string> Whois = new Dictionary<string, string>
        {
            ["example.com"] = "Domain Name: EXAMPLE.COM<br />\nRegistrar: Example Registrar<br />\nName Server: NS1.EXAMPLE.COM<br />\nName Server: NS2.EXAMPLE.COM",
            ["202.106.0.20"] = "inetnum: 202.106.0.0 - 202.106.255.255<br />\nnetname: UNICOM-BJ<br />\ncountry: CN",
        };
        private static readonly Dictionary<string, string> Ranks = new Dictionary<string, string> { ["example.com"] = "1234", ["qq.com"] = "9" };
        private static readonly Dictionary<string, string> NameServers = new Dictionary<string, string>
        {
            ["example.com"] = "ns1.example.com<br/>ns2.example.com",
            ["qq.com"] = "ns1.qq.com<br/>ns2.qq.com<br/>ns3.qq.com",
        };
        // Not registered as a provider, so that the caller's own registration is what makes its gb2312 work.
        private static readonly Encoding Gb2312 = CodePagesEncodingProvider.Instance.GetEncoding("gb2312");
        private static readonly HashSet<string> OnlineQQ = new HashSet<string> { "10001", "10002" };
        // GB/T 2260 province codes, the first two digits of an ID card number.
        private const string Provinces = "11北京12天津13河北14山西15内蒙古21辽宁22吉林23黑龙江31上海32江苏33浙江34安徽35福建36江西37山东41河南42湖北43湖南44广东45广西46海南50重庆51四川52贵州53云南54西藏61陕西62甘肃63青海64宁夏65新疆71台湾81香港82澳门";

        private static void Main(string[] args)
        {
            Start(args.Length > 0 ? int.Parse(args[0]) : 8118);
            Console.WriteLine("WebApiStub is listening; stop it with Ctrl+C.");
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context)
        {
            try
            {
                // A proxied request carries its whole URL: the host is dropped, the path and query answer it.
                string[] url = Regex.Replace(context.Request.RawUrl, "^https?://[^/]*", "").Split('?', 2);
                string path = url[0], query = url.Length > 1 ? url[1] : "";
                Encoding encoding = Regex.IsMatch(path, "^/(ip|Interface|messager|locating)/") || query.StartsWith("md5=") ? Encoding.UTF8 : Gb2312;
                byte[] body = encoding.GetBytes(Reply(path, HttpUtility.ParseQueryString(query, encoding)));
                context.Response.ContentType = "text/html; charset=" + encoding.WebName;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                Console.Error.WriteLine(e);
            }
            context.Response.Close();
        }

        private static string Reply(string path, NameValueCollection q)
        {
            if (path.StartsWith("/ip/"))
            {
                string ip = path.Substring(4);
                return "<html><body><table id=\"info\" class=\"tb-result\"><tr><th>IP地址：</th><td>" + ip + "</td></tr><tr><th>数字地址：</th><td>"
                    + BinaryPrimitives.ReadUInt32BigEndian(Bytes(ip)) + "</td></tr><tr><th>归属地：</th><td>" + IpPlace(ip) + "</td></tr></table></body></html>";
            }
            if (path == "/idsearch/index.asp")
                return q["action"] == "upto18" ? Upto18(q["userid"]) : Sfz(q["userid"]);
            if (path == "/weather/")
            {
                string place = q["city"] ?? (q["mobile"] != null ? string.Concat(Mobile(q["mobile"]) ?? new string[0]) : IpPlace(q["ip"]));
                string city = Forecasts.Keys.FirstOrDefault(c => place.Contains(c));
                return city == null ? "没有合适的信息！" : Forecasts[city];
            }
            if (path == "/whois/")
                return Whois.TryGetValue(q["domain"] ?? q["ip"], out string whois) ? whois : "No match for \"" + (q["domain"] ?? q["ip"]) + "\".";
            if (path == "/Interface/XiaoI/")
                return "你好，我是小i。你说的是“" + q["msg"] + "”\\r我记住了，还想聊点什么？";
            if (path == "/messager/")
                return OnlineQQ.Contains(q["qq"]) ? "1" : "0";
            if (path == "/alexa/")
                return Ranks.TryGetValue(q["domain"], out string rank) ? rank : "0";
            if (path == "/dns/")
                return NameServers.TryGetValue(q["ns"], out string servers) ? servers : "";
            if (path == "/locating/")
            {
                string[] found = Mobile(q["m"]);
                string[] place = found ?? new[] { "", "", "" };
                return "Mobile: " + q["m"] + "\nQueryResult: " + (found != null ? "True" : "False") + "\nProvince: " + place[0] + "\nCity: " + place[1] + "\nCorp: " + place[2];
            }
            if (path != "/security/")
                throw new ArgumentException("no such service: " + path);
            if (q["md5"] != null)
                return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(q["md5"]))).ToLowerInvariant();
            if (q["base64encode"] != null)
                return Convert.ToBase64String(Gb2312.GetBytes(q["base64encode"]));
            if (q["base64decode"] != null)
                return Gb2312.GetString(Convert.FromBase64String(q["base64decode"]));
            if (q["encode"] != null)
                return Convert.ToBase64String(Xor(Gb2312.GetBytes(q["encode"]), Gb2312.GetBytes(q["key"])));
            if (q["decode"] != null)
                return Gb2312.GetString(Xor(Convert.FromBase64String(q["decode"]), Gb2312.GetBytes(q["key"])));
            // The Cfs algorithm can't be learnt from its caller: this is a plain stand-in digest, not Cfs.
            return Convert.ToHexString(SHA1.HashData(Gb2312.GetBytes(q["cfs"]))).ToLowerInvariant();
        }

        private static string Sfz(string number)
        {
            string[][] rows = { new[] { "查询结果：", "号码有误，身份证号码应为15位或18位" } };
            if (Regex.IsMatch(number, @"^(\d{15}|\d{17}[\dXx])$"))
            {
                bool long18 = number.Length == 18;
                string birth = long18 ? number.Substring(6, 8) : "19" + number.Substring(6, 6);
                Match province = Regex.Match(Provinces, number.Substring(0, 2) + @"(\D+)");
                rows = new[]
                {
                    new[] { "性别：", (number[long18 ? 16 : 14] - '0') % 2 == 1 ? "男" : "女" },
                    new[] { "出生日期：", birth.Substring(0, 4) + "年" + birth.Substring(4, 2) + "月" + birth.Substring(6, 2) + "日" },
                    new[] { "发证地：", (province.Success ? province.Groups[1].Value : "未知") + " " + number.Substring(0, 6) },
                };
            }
            string page = "<html><body><table>";
            foreach (string[] row in rows)
                page += "<tr><td class=\"tdc3\" align=\"right\"" + (row == rows[0] ? " width=\"165\"" : "") + ">" + row[0] + "</td><td class=\"tdc2\">" + row[1] + "</td></tr>\r\n";
            return page + "部分或全部现为：</table></body></html>";
        }

        private static string Upto18(string number)
        {
            string result = "号码有误，只有15位身份证号码可以升位";
            if (Regex.IsMatch(number, @"^\d{15}$"))
            {
                // 19 after the sixth digit, then the ISO 7064 MOD 11-2 check character.
                string number17 = number.Substring(0, 6) + "19" + number.Substring(6);
                int sum = 0;
                for (int i = 0; i < 17; i++)
                    sum += (number17[i] - '0') * ((1 << (17 - i)) % 11);
                result = number17 + "10X98765432"[sum % 11];
            }
            return "<html><body><form><table><tr><td>升位后号码：" + result + "</td></tr>\r\n<tr><td align=middle bgColor=#6699cc class=tdc1 height=24></td></tr></table></form></body></html>";
        }

        private static byte[] Bytes(string ip)
        {
            return IPAddress.TryParse(ip, out IPAddress address) ? address.GetAddressBytes() : new byte[4];
        }

        private static string IpPlace(string ip)
        {
            byte[] b = Bytes(ip);
            if (b[0] == 127)
                return "本机地址";
            if (b[0] == 10 || b[0] == 172 && b[1] >= 16 && b[1] <= 31 || b[0] == 192 && b[1] == 168)
                return "局域网";
            return IpPlaces.TryGetValue(ip, out string place) ? place : "未知";
        }

        // The province, city and carrier of a mobile number, or null when it is no valid number.
        private static string[] Mobile(string mobile)
        {
            PhoneNumberUtil util = PhoneNumberUtil.GetInstance();
            PhoneNumber number;
            try
            {
                number = util.Parse(mobile, "CN");
            }
            catch (NumberParseException)
            {
                return null;
            }
            if (!util.IsValidNumber(number))
                return null;
            Match place = Regex.Match(PhoneNumberOfflineGeocoder.GetInstance().GetDescriptionForNumber(number, Locale.SimplifiedChinese), "^(.+?(?:省|自治区))?(.*)$");
            string city = place.Groups[2].Value;
            return new[] { place.Groups[1].Success ? place.Groups[1].Value : city, city, PhoneNumberToCarrierMapper.GetInstance().GetNameForNumber(number, Locale.SimplifiedChinese) };
        }

        private static byte[] Xor(byte[] text, byte[] key)
        {
            for (int i = 0; i < text.Length; i++)
                text[i] ^= key[i % key.Length];
            return text;
        }
    }
}
