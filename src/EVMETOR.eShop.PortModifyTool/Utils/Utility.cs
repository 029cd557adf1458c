/*
 * Reads and rewrites parts of connection strings with case-insensitive regular expressions, and
 * also holds ASCII Base64 helpers. Each getter pulls one value out: the host or port from a "data
 * source=host,port" segment, or the text after User ID or Password. GetNewConnStr swaps in the
 * host and port, then the account, then the password. Each swap happens only when its new value is
 * non-empty and the old key is found. A key that is not found gives an empty string rather than an
 * error.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace EVMETOR.eShop.PortModifyTool
{
    public class Utility
    {
        /// <summary>
        /// base64解密
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string DeBase64(string text)
        {
            // Throws FormatException on input that is not valid Base64, and bytes above 127 decode
            // as '?'.
            byte[] b = Convert.FromBase64String(text);
            string r = Encoding.ASCII.GetString(b);//获取解码后的string
            return r;
        }

        /// <summary>
        /// base64加密
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string EnBase64(string text)
        {
            // Characters outside ASCII become '?' before encoding, so they do not survive a round
            // trip through DeBase64.
            byte[] b = Encoding.ASCII.GetBytes(text); // ASCII编码
            string r = Convert.ToBase64String(b);//获取编码后的string
            return r;
        }

        /// <summary>
        /// 从链接字符串获取端口号
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static string GetPortFromConnStr(string connStr)
        {
            string port = string.Empty;
            // The greedy [^;]* backtracks to the last comma followed by digits, so a data source
            // without ",port" gives an empty result. Example: "data source=db, 1433;" gives the
            // segment "data source=db, 1433", then ", 1433", then "1433".
            string regex = @"data\s*source\s*=\s*[^;]*\s*,\s*\d+";

            Match m = Regex.Match(connStr, regex, RegexOptions.IgnoreCase);
            if (m.Length > 0)
            {
                string item = m.Value;
                string regex2 = @",\s*\d+";

                Match m2 = Regex.Match(item, regex2, RegexOptions.IgnoreCase);
                if (m2.Length > 0)
                {
                    port = m2.Value.Replace(",", "").Trim();
                }
            }
            return port;
        }

        /// <summary>
        /// 获取链接字符串数据库实例链接IP
        /// </summary>
        /// <param name="connStr">数据库链接字符串</param>
        /// <returns></returns>
        public static string GetDataSourceIPFromConnStr(string connStr)
        {
            string dsIP = string.Empty;// 实例数据库连接IP
            string regex = @"data\s*source\s*=\s*[^;]*\s*,\s*\d+";//匹配其中Data Source的IP和端口

            Match m = Regex.Match(connStr, regex, RegexOptions.IgnoreCase);
            if (m.Length > 0)// 匹配到Data Source的端口IP这一段
            {
                string item = m.Value;
                string regex2 = @"data\s*source\s*=\s*";//匹配IP
                Match m2 = Regex.Match(item, regex2, RegexOptions.IgnoreCase);
                string regex3 = @",\s*\d+";//匹配端口

                Match m3 = Regex.Match(item, regex3, RegexOptions.IgnoreCase);

                if (m2.Length > 0)
                {
                    int istart = m2.Length;
                    int ilength = m3.Length > 0 ? item.IndexOf(m3.Value) : item.Length;
                    string itemIP = item.Substring(istart, ilength - istart);
                    dsIP = itemIP.Trim();
                }
            }
            return dsIP;
        }

        /// <summary>
        /// 根据链接字符串获取账户
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static string GetAccountFromConnStr(string connStr)
        {
            string actStr = string.Empty;
            // The lazy group stops at the first ';' or at the end, so spaces before the ';' stay
            // in the value. The trailing [\s\S]* widens the match but leaves the group unchanged.
            string regex = @"User\s*ID\s*=\s*([^;]*?)(?:;|$)[\s\S]*";

            Match m = Regex.Match(connStr, regex, RegexOptions.IgnoreCase);
            if (m.Success && m.Length > 0 && m.Groups.Count > 1)
            {
                actStr = m.Groups[1].Value;
            }
            return actStr;
        }

        /// <summary>
        /// 根据链接字符串获取密码
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        public static string GetPwdFromConnStr(string connStr)
        {
            string pwdStr = string.Empty;
            string regex = @"Password\s*=\s*([^;]*?)(?:;|$)[\s\S]*";

            Match m = Regex.Match(connStr, regex, RegexOptions.IgnoreCase);
            if (m.Success && m.Length > 0 && m.Groups.Count > 1)
            {
                pwdStr = m.Groups[1].Value;
            }
            return pwdStr;
        }

        /// <summary>
        /// 替换连接字符串的IP、端口获账户密码获取新连接字符串
        /// </summary>
        /// <param name="connStr">原连接字符串</param>
        /// <param name="ip">ip</param>
        /// <param name="port">端口</param>
        /// <returns></returns>
        public static string GetNewConnStr(string connStr, string ip, string port, string account = "", string pwd = "")
        {
            string r = connStr;
            // The new segment uses lowercase "data source=" and has no spaces around the comma.
            string newData = string.Format("data source={0},{1}", ip, port);

            // 匹配IP端口
            string regex_ip_port = @"data\s*source\s*=\s*[^;]*\s*,\s*\d+";
            Match m_ip_port = Regex.Match(connStr, regex_ip_port, RegexOptions.IgnoreCase);

            if (m_ip_port.Length > 0 && !string.IsNullOrEmpty(ip) && !string.IsNullOrEmpty(port))// 匹配到Data Source的端口IP这一段
            {
                // This is a plain string replace, so every copy of the matched segment text is
                // swapped, not just the first.
                r = connStr.Replace(m_ip_port.Value, newData);
            }

            // 匹配账户密码
            string regex_act = @"User\s*ID\s*=\s*([^;]*?)(?=;|$)";
            string regex_pwd = @"Password\s*=\s*([^;]*?)(?=;|$)";

            // 匹配账户密码
            Match m_act = Regex.Match(r, regex_act, RegexOptions.IgnoreCase);
            
            if (m_act.Success && m_act.Length > 0 && m_act.Groups.Count > 1 && !string.IsNullOrEmpty(account))
            {
                // Doubling '$' stops Regex.Replace from reading it as a group reference. Every
                // User ID pair is rewritten, and the key is spelled "User ID=".
                r = Regex.Replace(r, regex_act, string.Format("User ID={0}", account).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            // 匹配账户密码
            Match m_pwd = Regex.Match(r, regex_pwd, RegexOptions.IgnoreCase);
            if (m_pwd.Success && m_pwd.Length > 0 && m_pwd.Groups.Count > 1 && !string.IsNullOrEmpty(pwd))
            {
                r = Regex.Replace(r, regex_pwd, string.Format("Password={0}", pwd).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return r;
        }
    }
}
