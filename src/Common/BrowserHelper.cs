/*
 * Sends requests the way a page's XMLHttpRequest would: it sets the X-Requested-With header,
 * passes an optional Cookie header, adds optional custName and signature headers, and sends a JSON
 * body when POSTing. The static origin remembers the last absolute URL and is shared by all
 * callers, so later relative URLs resolve against whichever site was requested last.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 以页面 XMLHttpRequest 的方式请求网站接口：带登录后的 Cookie，相对地址按上一次请求的站点解析
    /// </summary>
    public static class BrowserHelper
    {
        /// <summary>
        /// Stays null until the first absolute URL is seen. A relative URL before that makes new
        /// Uri(null, url) throw.
        /// </summary>
        private static Uri origin;

        /// <summary>
        /// postData 为空时 GET，否则 POST（JSON）；timeoutMinutes 为超时分钟数
        /// </summary>
        public static HttpWebResponse BroHelper_XMLHttpRequest(string url, string postData, string cookie, Encoding encoding, int timeoutMinutes)
        {
            return BroHelper_XMLHttpRequest(url, postData, cookie, null, null, null, encoding, timeoutMinutes);
        }

        /// <summary>
        /// 同上，另带客户名（custName）与页面签名（sign、signFlag）请求头
        /// </summary>
        public static HttpWebResponse BroHelper_XMLHttpRequest(string url, string postData, string cookie, string custName, string sign, string signFlag, Encoding encoding, int timeoutMinutes)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                origin = uri;
            }
            else
            {
                uri = new Uri(origin, url);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = string.IsNullOrEmpty(postData) ? "GET" : "POST";
            // Minutes are converted to milliseconds, so 3 becomes 180000.
            request.Timeout = timeoutMinutes * 60000;
            request.Headers["X-Requested-With"] = "XMLHttpRequest";
            if (!string.IsNullOrEmpty(cookie))
            {
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            }
            if (!string.IsNullOrEmpty(custName))
            {
                // The customer name is URL-encoded with the caller's encoding so non-ASCII text
                // fits in a header.
                request.Headers["custName"] = HttpUtility.UrlEncode(custName, encoding);
            }
            if (!string.IsNullOrEmpty(sign))
            {
                // signFlag is sent only together with a non-empty sign.
                request.Headers["sign"] = sign;
                request.Headers["signFlag"] = signFlag;
            }
            if (!string.IsNullOrEmpty(postData))
            {
                byte[] data = encoding.GetBytes(postData);
                // The charset comes from encoding.WebName, for example "utf-8" for Encoding.UTF8.
                request.ContentType = "application/json;charset=" + encoding.WebName;
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // GetResponse throws WebException for error status codes. The caller owns the returned
            // response and must dispose it.
            return (HttpWebResponse)request.GetResponse();
        }
    }
}
