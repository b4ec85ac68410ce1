/*
 * Wraps a set of remote HTTP lookup services for a chat robot: each lookup method builds a query
 * URL from its arguments, calls get to download the reply text, then trims or relabels that text
 * and returns it. Every download and result passes through the one static field getcode, which get
 * fills and the callers then read and overwrite, so the methods share that field and rely on get
 * running before they read it. YZQQ and YZrobot do no network work and only test membership in a
 * comma-separated list.
 */
using System;
using System.Text;

namespace NetRobotApi
{
    public class RobotApi
    {
        /// <summary>
        /// Holds the most recent downloaded text or result; the lookup methods read and rewrite it
        /// rather than keeping the value returned by get.
        /// </summary>
        private static string getcode;
        static RobotApi()
        {
            // Registers the code-page encodings so Encoding.GetEncoding can resolve gb2312, which
            // many methods below request; without this, that lookup throws on .NET Core and later.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
        /// <summary>
        /// Sends a GET to url and decodes the whole body with the encoding named by bianma, storing
        /// it in getcode and also returning it. GetResponse throws WebException on a non-success
        /// HTTP status, and an unknown encoding name makes GetEncoding throw, so callers get no
        /// fallback text.
        /// </summary>
        public static string get(string url, string bianma)
        {
            System.Net.HttpWebRequest httpWebRequest = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
            httpWebRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;
            httpWebRequest.Method = "GET";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            System.Net.HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as System.Net.HttpWebResponse;
            using (System.IO.Stream stream = httpWebResponse.GetResponseStream())
            {
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream, Encoding.GetEncoding(bianma)))
                {
                    getcode = streamReader.ReadToEnd();
                }
            }
            return getcode;
        }
        public static string chaip(string ip)
        {
            string url = "http://tool.115.com/ip/" + ip;
            get(url, "utf-8"); 
            // The page is read from getcode, which the get call just above filled.
            string begin = "<table id=\"info\" class=\"tb-result\">";
            string end = "</table>";
            // IndexOf returns -1 for a missing marker, so begin1 falls below begin.Length; the
            // start marker here is 35 characters, giving 34 when absent. That case, or an end
            // marker before the start, keeps the whole page instead of a slice.
            int begin1 = getcode.IndexOf(begin) + begin.Length;
            int end1 = getcode.IndexOf(end);
            string getcode1 = begin1 < begin.Length || end1 < begin1 ? getcode : getcode.Substring(begin1, end1 - begin1);
            // Flattens the table: cell closings become line breaks and other row and cell tags
            // vanish, so each value lands on its own line.
            getcode = getcode1.Replace("\r", "").Replace("<tr>", "").Replace("<th>", "").Replace("</th>", "").Replace("</td>", "\n").Replace("</tr>", "").Replace("<td>", "");
            return getcode;
        }
        public static string sfz(string number)
        {
            string url = "http://qq.ip138.com/idsearch/index.asp?action=idcard&userid=" + number;
            get(url, "gb2312"); 
            string begin = "<td class=\"tdc3\" align=\"right\" width=\"165\">";
            string end = "部分或全部现为：";
            int begin1 = getcode.IndexOf(begin) + begin.Length;
            int end1 = getcode.IndexOf(end);
            // Unlike chaip, a missing marker yields an empty slice; the if below is then skipped,
            // so the raw page left in getcode is what gets returned.
            string getcode1 = begin1 < begin.Length || end1 < begin1 ? "" : getcode.Substring(begin1, end1 - begin1);
            // Strips layout tags and turns right-aligned label cells and red font spans into line
            // breaks, so labels and values split across lines.
            getcode1 = getcode1.Replace("\r\n", "").Replace("&nbsp;", "").Replace("</td>", "").Replace("<td class=\"tdc2\">", "").Replace("</tr>", "").Replace("<tr>", "")
                .Replace("<td class=\"tdc3\" align=\"right\">", "\n").Replace("<td class=\"tdc3\" valign=\"top\" align=\"right\">", "\n").Replace("<br/>", "").Replace("<font class=\"red\">", "\n").Replace("</font>", "");
            if (getcode1 != "")
            {
                getcode = "您好，您所查询的身份证“" + number + "”的信息为\n" + getcode1;
            }

            return getcode;
        }
       public static string upto18(string number)
       {
           string url = "http://qq.ip138.com/idsearch/index.asp?action=upto18&userid=" + number;
           get(url, "gb2312"); 
           string begin = "升位后号码：";
           string end = "<td align=middle bgColor=#6699cc class=tdc1 height=24>";
           int begin1= getcode.IndexOf(begin) + begin.Length;
           int end1 = getcode.IndexOf(end);
           // Same slicing rule as sfz: a missing or misordered marker gives an empty string and
           // the raw page is returned.
           string getcode1 = begin1 < begin.Length || end1 < begin1 ? "" : getcode.Substring(begin1, end1 - begin1);
           getcode1 = getcode1.Replace("\t", "").Replace("</td>", "").Replace("</form>", "").Replace("</tr>", "").Replace("</table>", "").Replace("<tr>", "")
               .Replace("<br/>","").Replace("<table border=1 borderColor=#3366cc cellPadding=4 style=\"BORDER-COLLAPSE: collapse\" width=520>", "").Replace("\r\n","");
           if (getcode1 != "")
           {
               getcode = "您好，您所查询的身份证“" + number + "”升级后的号码为：\n" + getcode1;
           }
           return getcode;
       }
       public static string tq(string lx,string msg)
       {
           // msg is URL-encoded as gb2312 bytes to match the encoding used for the reply; lx is
           // inserted unencoded as the query key.
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/weather/?" + lx + "=" + name;
           get(url, "gb2312");
           getcode = getcode.Replace("<br/>", "\n");
           // Only an exact match of this whole reply is swapped for the not-found message;
           // otherwise lx picks a heading, and an lx other than city, mobile or ip returns the
           // reply without one.
           if (getcode == "没有合适的信息！")
           {
               getcode = "很抱歉，没有查找到“" + msg + "”的天气信息，你确定它不是在火星？";
           }
           else
           {
               if (lx == "city")
               {
                   getcode = "以下是城市“" + msg + "”的72小时天气预报\n\n" + getcode;
               }
               else
               {
                   if (lx == "mobile")
                   {
                       getcode = "以下是手机“" + msg + "”归属地的72小时天气预报\n\n" + getcode;
                   }
                   else
                   {
                       if (lx == "ip")
                       {
                           getcode = "以下是IP“" + msg + "”归属地的72小时天气预报\n\n" + getcode;
                       }
                   }
               }
           }
           return getcode;
       }
       public static string whois(string lx,string msg)
       {
   
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/whois/?" + lx + "=" + name;
           get(url, "gb2312");
           // Removes every '<' as well as the break tags, so any leftover tags lose their opening
           // bracket; lx values other than domain or ip get no heading.
           getcode = getcode.Replace("<br />", "").Replace("<", "");
           if (lx == "domain")
           {
               getcode = "以下是域名“" + msg + "”的Whois信息\r" + getcode;
           }
           else
           {
               if (lx == "ip")
               {
                   getcode = "以下是IP“" + msg + "”的Whois信息\r" + getcode;
               }
           }
           return getcode;
       }
       public static string chat(string msg)
       {
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("utf-8"));
           string url = "http://robot.clubv.cn/Interface/XiaoI/?msg=" + name;
           get(url, "utf-8");
           // Deletes all spaces, turns the two-character text backslash-r into a real carriage
           // return, and swaps one fixed name in the reply.
           getcode = getcode.Replace(" ", string.Empty).Replace("\\r", "\r").Replace("小i", "小X");
           return getcode;
       }
       public static string Md5(string msg)
       {
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("utf-8"));
           string url = "http://api.liqwei.com/security/?md5=" + name;
           get(url, "utf-8");
           // The reply text is kept as sent and only prefixed with a heading that repeats msg.
           getcode = "您好，您要查询的“" + msg + "”的MD5值为：\n" + getcode;
           return getcode;
       }
       public static string QQonline(string msg)
       {
           // msg goes into the URL without encoding. Replies of exactly "0" or "1" become offline
           // or online sentences; any other reply is returned unchanged.
           string url = "http://api.liqwei.com/messager/?qq=" + msg;
           get(url, "utf-8");
           if (getcode == "0")
           {
               getcode = "您好，您所查询的QQ“" + msg + "”的状态为：不在线";
           }
           if (getcode == "1")
           {
               getcode = "您好，您所查询的QQ“" + msg + "”的状态为：在线";
           }
           return getcode;
       }
       public static string enbase64(string msg)
       {
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/security/?base64encode=" + name;
           get(url, "gb2312");
           getcode = "您好，您要查询的“" + msg + "”的base64 加密值为：\n" + getcode;
           return getcode;
       }
       public static string debase64(string msg)
       {
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/security/?base64decode=" + name;
           get(url, "gb2312");
           getcode = "您好，您要查询的“" + msg + "”的base64 解密值为：\n" + getcode;
           return getcode;
       }
       /// <summary>
       /// Both the text and the key are gb2312 URL-encoded and sent as separate query parameters;
       /// decode below builds the same request with the decode parameter.
       /// </summary>
       public static string encode(string str, string str1)
       {
           string name = System.Web.HttpUtility.UrlEncode(str, Encoding.GetEncoding("gb2312"));
           string name1 = System.Web.HttpUtility.UrlEncode(str1, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/security/?encode=" + name + "&key=" + name1;
           get(url, "gb2312");
           getcode = "您好，您要查询的“" + str +"”的异或后 base64 加密值为：\n"+ getcode;
           return getcode;
       }
       public static string decode(string str, string str1)
       {
           string name = System.Web.HttpUtility.UrlEncode(str, Encoding.GetEncoding("gb2312"));
           string name1 = System.Web.HttpUtility.UrlEncode(str1, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/security/?decode=" + name + "&key=" + name1;
           get(url, "gb2312");
           getcode = "您好，您要查询的“" + str + "”的异或后 base64 解密值为：\n" + getcode;
           return getcode;
       }
       public static string cfs(string msg)
       {
           string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
           string url = "http://api.liqwei.com/security/?cfs=" + name;
           get(url, "gb2312");
           getcode = "您好，您要查询的“" + msg + "”的Cfs加密值为：\n" + getcode;
           return getcode;
       }
       public static string Alexa(string msg)
       {
           // The pattern is unanchored, so it succeeds when any dotted run such as example.com
           // appears anywhere in msg; the whole msg, not just the matched part, is then sent.
           System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(msg, @"([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?", 
               System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
           if (match.Success)
           {
               string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
               string url = "http://api.liqwei.com/alexa/?domain=" + name;
               get(url, "gb2312");
               getcode = getcode.Replace("\r", "");
               getcode = "您好，您要查询的网站“" + msg + "”在全球Alexa排名为：" + getcode;
               return getcode;
           }
           else
           {
               // Input with no match makes no request, but getcode is still overwritten with the
               // fixed message.
               getcode = "该域名不是标准域名格式！";
               return getcode;
           }
       }
       public static string dns(string msg)
       {
           System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(msg, @"([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?",
              System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
           if (match.Success)
           {
               string name = System.Web.HttpUtility.UrlEncode(msg, Encoding.GetEncoding("gb2312"));
               string url = "http://api.liqwei.com/dns/?ns=" + name;
               get(url, "gb2312");
               // Same check as Alexa; on success, break tags become carriage returns so each
               // server sits on its own line.
               getcode = getcode.Replace("<br/>", "\r");
               getcode = "您好，您要查询的域名“" + msg + "”下的DNS服务器为：\r" + getcode;
               return getcode;
           }
           else
           {
               getcode = "该域名不是标准域名格式！";
               return getcode;
           }
           
       }
       public static string shouji(string msg)
       {
           string url = "http://api.showji.com/locating/?m=" + msg + "&output=text";
           get(url, "utf-8");
           // Relabels the field names in the text output by plain substring replacement, so the
           // same words inside values change too, and True becomes the word for available.
           getcode = getcode.Replace("Mobile", "手机号码").Replace("QueryResult", "查询结果").Replace("True", "可用").Replace("Province", "省份").Replace("City", "城市")
               .Replace("AreaCode", "区号").Replace("PostCode", "邮编").Replace("Corp", "隶属于").Replace("Card", "卡类型");
           return getcode;
       }
       public static string YZQQ(string Sender, string Filtration) 
       {
           // Sender plus a trailing comma is escaped and must sit at the start of Filtration or
           // right after a comma. With Filtration "10001,10002," and Sender "10002" it matches;
           // "110002," does not, and a last entry without a trailing comma never matches. Returns
           // the strings "T" or "F", not a bool.
           System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(Filtration, "(^|,)" + System.Text.RegularExpressions.Regex.Escape(Sender + ","),
               System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
           if (match.Success)
           {
               return "T";
           }
           else
           {
               return "F";
           }
       }
       public static string YZrobot(string RobotQQ, string QQ) 
       {
           // Same membership test as YZQQ, looking up RobotQQ in the comma-separated list QQ.
           System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(QQ, "(^|,)" + System.Text.RegularExpressions.Regex.Escape(RobotQQ + ","),
            System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
           if (match.Success)
           {
               return "T";
           }
           else
           {
               return "F";
           }
       }     
    }
}
