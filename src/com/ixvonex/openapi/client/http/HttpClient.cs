/*
 * Sends one API call over HTTP and returns the reply either as raw text or as an object
 * deserialized into a caller-chosen type. Each public request method first builds the parameter
 * dictionary from the serialized request entity plus policy-driven extras. It then computes the
 * base path string and, if enabled, adds a signature to the parameters. Finally it issues a GET
 * with the parameters in the query string or a POST with them as a form body. The base path string
 * is used both as the signing input and as the tail of the URL path, and the only state kept is
 * the client policy given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Resources;
using System.Text;
using com.ixvonex.openapi.client.entity;
using com.ixvonex.openapi.client.policy;
using com.ixvonex.openapi.client.serialize;
using com.ixvonex.openapi.client.util;

//----------------------------------------------------------------------
//
// 文件名:HttpClient.cs
// 功能描述:HttpClient是用于客户端向服务器端发送HttpRequest请求的类
// 创建时间:2011-07-26
//
//----------------------------------------------------------------------
namespace com.ixvonex.openapi.client.http
{
    public class HttpClient
    {
        /// <summary>
        /// Supplies host, HTTP and HTTPS ports, app key and secret key; read by buildUrl,
        /// buildBaseString and packageSign on every call.
        /// </summary>
        private ClientPolicy clientPolicy;

        /**
         * HttpClient构造函数
         * @param clientPolicy 客户端策略信息
         */

        public HttpClient(ClientPolicy clientPolicy)
        {
            // Stored without a null check, so a null policy only shows up as a
            // NullReferenceException when buildBaseString first reads AppKey.
            this.clientPolicy = clientPolicy;
        }

        /**
         * 以字符串的形式处理服务器端返回的结果数据
         * @param request 请求
         * @param requestPolicy 请求相关策略
         * @return 返回相应的结果
         */

        public string request(Request request, RequestPolicy requestPolicy)
        {
            String url;
            HttpWebRequest webRequest = null;

            // The base string has the form protocol/version/namespace/name/appKey; the same text
            // is signed here and appended to the URL path in buildUrl.
            StringBuilder baseString = this.buildBaseString(requestPolicy, request);
            Dictionary<string, object> allParams = this.buildRequestParam(requestPolicy, request);

            // 对请求的串信息进行加签
            this.packageSign(baseString.ToString(), allParams, requestPolicy, this.clientPolicy);
            // Signing must run before buildQueryString, because packageSign adds the signature
            // entry to allParams and only entries present at that point are sent.
            if (RequestPolicy.HTTP_METHOD_GET.Equals(requestPolicy.HttpMethod))
            {
                // 构建URL
                String paramStr = this.buildQueryString(allParams);

                url = this.buildUrl(requestPolicy, request);
                // The query string carries every parameter pair, each followed by URL_CONNECTOR,
                // after the URL_QM separator.
                url = url + RequestPolicy.URL_QM + paramStr;

                // The GET branch has no WebException handler, so HTTP error statuses and network
                // failures reach the caller as WebException.
                Uri uri = new Uri(url);
                webRequest = WebRequest.Create(uri) as HttpWebRequest;
                webRequest.Method = RequestPolicy.HTTP_METHOD_GET;
                // KeepAlive off means each call opens its own connection instead of reusing one.
                webRequest.KeepAlive = false;
                webRequest.AllowAutoRedirect = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.UserAgent = "Open Source .NET API Library, version 6.0.0";

                using WebResponse response = webRequest.GetResponse() as HttpWebResponse;
                Stream receiveStream = response.GetResponseStream();
                using StreamReader streamReader = new StreamReader(receiveStream, Encoding.UTF8);
                // The body is decoded as UTF-8 whatever charset the server declares; disposing the
                // reader also closes the response stream.
                return streamReader.ReadToEnd();
            }
            else
            {
                String paramStr = this.buildQueryString(allParams);
                // The POST body is the same encoded parameter string the GET branch puts in the
                // URL.
                byte[] paramBytes = Encoding.UTF8.GetBytes(paramStr);

                url = this.buildUrl(requestPolicy, request);

                Uri uri = new Uri(url);
                webRequest = WebRequest.Create(uri) as HttpWebRequest;
                webRequest.Method = RequestPolicy.HTTP_METHOD_POST;
                webRequest.KeepAlive = false;
                webRequest.AllowAutoRedirect = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.UserAgent = "Open Source .NET API Library, version 6.0.0";

                // ContentLength must be the UTF-8 byte count, not the character count, since
                // non-ASCII characters take more than one byte.
                webRequest.ContentLength = paramBytes.Length;
                Stream writeStream = webRequest.GetRequestStream();
                writeStream.Write(paramBytes, 0, paramBytes.Length);
                // Closing the request stream completes the body before GetResponse is called.
                writeStream.Close();

                try
                {
                    using WebResponse response = webRequest.GetResponse() as HttpWebResponse;
                    Stream receiveStream = response.GetResponseStream();
                    using StreamReader streamReader = new StreamReader(receiveStream, Encoding.UTF8);
                    return streamReader.ReadToEnd();
                }
                catch (WebException e)
                {
                    using HttpWebResponse httpResponse = e.Response as HttpWebResponse;
                    // A WebException with no HTTP response, such as a timeout or refused
                    // connection, is rethrown unchanged.
                    if (httpResponse == null)
                    {
                        throw;
                    }
                    Stream stream = httpResponse.GetResponseStream();
                    DeSerializer deSerializer = SerializerProvider.getInstance().getDeSerializer(requestPolicy.ResponseProtocol);
                    // The error body is parsed by the response-protocol deserializer, which is
                    // passed 500 as the status, and the exception it builds is thrown.
                    throw deSerializer.buildException(stream, 500, Encoding.UTF8.EncodingName);
                }
            }
        }

        /**
         * 以泛型类对象处理服务器端返回的结果数据
         * @param <T> 请求返回的结果数据类型
         * @param request 请求
         * @param requestPolicy 请求相关策略
         * @return 返回相应的结果
         */

        public T request<T>(Request request, RequestPolicy requestPolicy)
        {
            // 构建URL
            Dictionary<string, object> allParams = this.buildRequestParam(requestPolicy, request);

            // Parameters are built before the base string here, the reverse of the string
            // overload; the order does not matter because neither step changes what the other
            // reads.
            StringBuilder baseString = this.buildBaseString(requestPolicy, request);

            this.packageSign(baseString.ToString(), allParams, requestPolicy, this.clientPolicy);
            if (RequestPolicy.HTTP_METHOD_GET.Equals(requestPolicy.HttpMethod))
            {
                String paramStr = this.buildQueryString(allParams);
                String url = this.buildUrl(requestPolicy, request);
                url = url + RequestPolicy.URL_QM + paramStr;

                Uri uri = new Uri(url);
                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                webRequest.Method = RequestPolicy.HTTP_METHOD_GET;
                webRequest.KeepAlive = false;
                webRequest.AllowAutoRedirect = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.UserAgent = "Open Source .NET API Library, version 6.0.0";

                using WebResponse response = webRequest.GetResponse() as HttpWebResponse;
                Stream receiveStream = response.GetResponseStream();

                SerializerProvider serializerProvider = SerializerProvider.getInstance();
                DeSerializer inSerializer = serializerProvider.getDeSerializer(requestPolicy.ResponseProtocol);
                // typeof(T) tells the deserializer which type to produce from the stream.
                ResponseWrapper tmpResponseWrapper = inSerializer.deSerialize(receiveStream, typeof(T), Encoding.UTF8.EncodingName);

                // If the wrapper's Result is not a T, this cast throws InvalidCastException.
                return (T)(tmpResponseWrapper.Result);
            }
            else
            {
                String paramStr = this.buildQueryString(allParams);
                byte[] paramBytes = Encoding.UTF8.GetBytes(paramStr);

                String url = this.buildUrl(requestPolicy, request);

                Uri uri = new Uri(url);
                HttpWebRequest webRequest = WebRequest.Create(uri) as HttpWebRequest;
                webRequest.Method = RequestPolicy.HTTP_METHOD_POST;
                webRequest.KeepAlive = false;
                webRequest.AllowAutoRedirect = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.UserAgent = "Open Source .NET API Library, version 6.0.0";

                webRequest.ContentLength = paramBytes.Length;
                Stream writeStream = webRequest.GetRequestStream();
                writeStream.Write(paramBytes, 0, paramBytes.Length);
                writeStream.Close();

                try
                {
                    using WebResponse response = webRequest.GetResponse() as HttpWebResponse;
                    Stream receiveStream = response.GetResponseStream();

                    SerializerProvider serializerProvider = SerializerProvider.getInstance();
                    DeSerializer inSerializer = serializerProvider.getDeSerializer(requestPolicy.ResponseProtocol);
                    ResponseWrapper tmpResponseWrapper = inSerializer.deSerialize(receiveStream, typeof(T), Encoding.UTF8.EncodingName);

                    return (T)(tmpResponseWrapper.Result);
                }
                catch (WebException e)
                {
                    using HttpWebResponse httpResponse = e.Response as HttpWebResponse;
                    if (httpResponse == null)
                    {
                        throw;
                    }
                    Stream stream = httpResponse.GetResponseStream();
                    DeSerializer deSerializer = SerializerProvider.getInstance().getDeSerializer(requestPolicy.ResponseProtocol);
                    // Same error handling as the string overload: an HTTP error body becomes the
                    // thrown exception.
                    throw deSerializer.buildException(stream, 500, Encoding.UTF8.EncodingName);
                }
            }
        }

        /**
         * 构建一个http客户端请求的URL
         * @param RequestPolicy
         * @param request 请求
         * @return 返回构建的URL
         */

        private String buildUrl(RequestPolicy requestPolicy, Request request)
        {
            // Starts from the HTTP port and switches to the HTTPS port only when the policy asks
            // for HTTPS.
            int port = clientPolicy.HttpPort;

            StringBuilder strBuilder;
            String url;

            if (requestPolicy.UseHttps)
            {
                port = clientPolicy.HttpsPort;
                url = "https://";
                strBuilder = new StringBuilder(url);
            }
            else
            {
                url = "http://";
                strBuilder = new StringBuilder(url);
            }

            strBuilder.Append(clientPolicy.ServerHost);

            if (port != 80 && port != 443)
            {
                strBuilder.Append(":");
                strBuilder.Append(port);
            }

            strBuilder.Append("/");

            // The AccessPrivateApi flag picks which fixed path segment follows the host.
            if (requestPolicy.AccessPrivateApi)
            {
                // 调用私有接口
                strBuilder.Append(RequestPolicy.URL_PARAM_OPENSERVICE);
            }
            else
            {
                strBuilder.Append(RequestPolicy.URL_PARAM_PARAM2);
            }

            strBuilder.Append("/");
            // The base string is rebuilt rather than reused, so the path always ends in the same
            // text that was signed.
            strBuilder.Append(this.buildBaseString(requestPolicy, request));

            return strBuilder.ToString();
        }

        /**
         * 根据请求参数构建Request的base字符串
         * @param RequestPolicy
         * @param request 请求
         * @return 返回相应的StringBuilder
         */

        private StringBuilder buildBaseString(RequestPolicy requestPolicy, Request request)
        {
            // Example: protocol P, version 1, namespace ns, name op and app key K give
            // "P/1/ns/op/K"; a null AppKey appends nothing and leaves a trailing slash.
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(requestPolicy.RequestProtocol);
            strBuilder.Append("/");

            strBuilder.Append(request.ApiId.Version);
            strBuilder.Append("/");
            strBuilder.Append(request.ApiId.NamespaceValue);
            strBuilder.Append("/");
            strBuilder.Append(request.ApiId.Name);

            strBuilder.Append("/");
            strBuilder.Append(clientPolicy.AppKey);

            return strBuilder;
        }

        /**
         * 将一个sortedMap对象封装为一个URL QueryString格式的字符串
         * @param sortedMap 一个排序后的Map对象
         * @return 返回相应的URL QueryString字符串
         */

        private String buildQueryString(Dictionary<String, Object> sortedMap)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Pairs are written in the dictionary's enumeration order; no sorting is done here.
            foreach (KeyValuePair<String, Object> entry in sortedMap)
            {
                // A null value still emits the key and the separator, followed by an empty value.
                String value = null;
                if (entry.Value != null)
                {
                    String str = entry.Value.ToString();
                    byte[] bytes = Encoding.UTF8.GetBytes(str);
                    // Only values are UTF-8 URL-encoded; keys are appended as they are.
                    value = System.Web.HttpUtility.UrlEncode(bytes, 0, bytes.Length);
                    
                }
                strBuilder.Append(entry.Key).Append(RequestPolicy.PARAM2SIGN_PROTOCOL).Append(value);

                // The connector follows every pair, including the last one.
                strBuilder.Append(RequestPolicy.URL_CONNECTOR);
            }
            return strBuilder.ToString();
        }

        /**
         * 构建出所有的请求参数，封装为一个Map<STring,Object>对象
         * @param RequestPolicy
         * @param request 请求对象
         * @return 返回Map<STring,Object>对象
         */

        private Dictionary<String, Object> buildRequestParam(RequestPolicy requestPolicy, Request request)
        {
            // The serializer is chosen by the request protocol and turns the request entity into
            // the initial parameter dictionary.
            Serializer serializer = SerializerProvider.getInstance().getSerializer(requestPolicy.RequestProtocol);
            Dictionary<String, Object> allParams = serializer.serialize(request.RequestEntity);

            // 获取Response的协议版本
            if (!requestPolicy.RequestProtocol.Equals(requestPolicy.ResponseProtocol))
            {
                // The response protocol is sent only when it differs from the request protocol.
                allParams.Add(RequestPolicy.PARAM_NAME_RESPONSE_PROTOCOL, requestPolicy.ResponseProtocol);
            }

            if (requestPolicy.RequestSendTimestamp)
            {
                // 是否发送时间戳
                allParams.Add(RequestPolicy.PARAM_NAME_TIMESTAMP, DateUtil.currentTimeMillis());
            }
            // The date pattern is added on every request, whether or not a timestamp is sent.
            allParams.Add(RequestPolicy.PARAM_NAME_DATEPATTERN, DateUtil.getDatePattern());

            foreach (KeyValuePair<string, Object> kv in request.AddtionalParams)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key, so an additional
                // parameter cannot replace one set earlier.
                allParams.Add(kv.Key, kv.Value);
            }

            // The access token is sent only when the request has one.
            if (request.AccessToken != null)
            {
                allParams.Add(RequestPolicy.PARAM_NAME_ACCESSTOKEN, request.AccessToken);
            }
            return allParams;
        }

        /**
         * 对请求的Map进行加签
         * @param baseString 签名所用的base字符串
         * @param allParams 请求的参数
         * @param requestPolicy 请求相关策略
         * @param clientPolicy 客户端策略信息，含签名所用的密钥
         */

        private void packageSign(String baseString, Dictionary<String, Object> allParams, RequestPolicy requestPolicy, ClientPolicy clientPolicy)
        {
            // When signing is disabled, or when either key is null, the method returns quietly and
            // the request goes out unsigned.
            if (!requestPolicy.UseSignture)
            {
                return;
            }

            if (clientPolicy.AppKey == null || clientPolicy.SecretKey == null)
            {
                return;
            }

            // The signature covers the base string and every parameter collected so far; it is
            // added afterwards, so it is never part of its own input.
            byte[] signature = SignatureUtil.hmacSha1(baseString, allParams, clientPolicy.SecretKey);
            String signatureStr = SignatureUtil.toHex(signature);

            if (signatureStr != null)
            {
                allParams.Add(RequestPolicy.PARAM_NAME_SIGNATURE, signatureStr);
            }
        }

        /// <summary>
        /// Builds a WebClient that asks for Chinese-language responses through the Accept-Language
        /// header.
        /// </summary>
        private WebClient createWebClient()
        {
            WebClient webClient = new WebClient();
            webClient.Headers.Add("Accept-Language", "zh-cn");

            return webClient;
        }
    }
}
