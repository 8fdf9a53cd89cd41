using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 创建 GET/POST 请求并读取响应的辅助方法
    /// </summary>
    public static class HttpHelpers
    {
        /// <summary>
        /// 创建 GET 请求并返回响应
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="timeout">超时（毫秒），null 为默认</param>
        /// <param name="userAgent">User-Agent，空则不设置</param>
        /// <param name="cookies">随请求发送的 Cookie</param>
        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies)
        {
            HttpWebRequest request = CreateRequest(url, "GET", timeout, userAgent, cookies);
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 创建表单 POST 请求（参数值做 URL 编码）并返回响应
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, CookieCollection cookies, Encoding requestEncoding)
        {
            return PostForm(url, parameters, timeout, userAgent, cookies, requestEncoding, true);
        }

        /// <summary>
        /// 创建表单 POST 请求（参数值原样发送）并返回响应
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponseNoUrlEncode(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, CookieCollection cookies, Encoding requestEncoding)
        {
            return PostForm(url, parameters, timeout, userAgent, cookies, requestEncoding, false);
        }

        /// <summary>
        /// 按指定编码读出响应正文
        /// </summary>
        public static string GetResponseString(this HttpWebResponse response, Encoding encoding)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }

        private static HttpWebResponse PostForm(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, CookieCollection cookies, Encoding requestEncoding, bool urlEncode)
        {
            HttpWebRequest request = CreateRequest(url, "POST", timeout, userAgent, cookies);
            request.ContentType = "application/x-www-form-urlencoded";
            if (parameters != null && parameters.Count > 0)
            {
                string body = string.Join("&", parameters.Select(p => p.Key + "=" + (urlEncode ? HttpUtility.UrlEncode(p.Value, requestEncoding) : p.Value)).ToArray());
                byte[] data = requestEncoding.GetBytes(body);
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return (HttpWebResponse)request.GetResponse();
        }

        private static HttpWebRequest CreateRequest(string url, string method, int? timeout, string userAgent, CookieCollection cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            return request;
        }
    }
}
