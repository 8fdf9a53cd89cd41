/*
 * Holds the options for one kind of request, together with the parameter names and URL separators
 * used when a request is built and signed. The class only stores these values and has no logic of
 * its own.
 */
using System;
using com.ixvonex.openapi.client.entity;

namespace com.ixvonex.openapi.client.policy
{
    /// <summary>
    /// 请求策略：HTTP方法、请求/响应协议（SerializerProvider的键，也是URL的一段）、是否签名等
    /// </summary>
    public class RequestPolicy
    {
        public const String HTTP_METHOD_GET = "GET";
        public const String HTTP_METHOD_POST = "POST";

        public const String URL_QM = "?";
        public const String URL_CONNECTOR = "&";
        public const String PARAM2SIGN_PROTOCOL = "=";

        //私有接口与普通接口的URL前缀
        public const String URL_PARAM_OPENSERVICE = "openservice";
        public const String URL_PARAM_PARAM2 = "param2";

        //系统参数名
        public const String PARAM_NAME_RESPONSE_PROTOCOL = "_responseFormat";
        public const String PARAM_NAME_TIMESTAMP = "_timestamp";
        public const String PARAM_NAME_DATEPATTERN = "_datePattern";
        public const String PARAM_NAME_ACCESSTOKEN = "access_token";
        public const String PARAM_NAME_SIGNATURE = "_signature";

        /// <summary>
        /// A new policy posts form data, expects JSON back and signs the request. The bool
        /// properties not set here start false, so authorization, timestamp, HTTPS and private-API
        /// access must each be switched on explicitly.
        /// </summary>
        public RequestPolicy()
        {
            HttpMethod = HTTP_METHOD_POST;
            RequestProtocol = Constants.CONTENT_TYPE_FORM;
            ResponseProtocol = Constants.CONTENT_TYPE_JSON;
            UseSignture = true;
        }

        public String HttpMethod { get; set; }

        public String RequestProtocol { get; set; }

        public String ResponseProtocol { get; set; }

        public bool NeedAuthorization { get; set; }

        public bool RequestSendTimestamp { get; set; }

        public bool UseHttps { get; set; }

        public bool UseSignture { get; set; }

        public bool AccessPrivateApi { get; set; }
    }
}
