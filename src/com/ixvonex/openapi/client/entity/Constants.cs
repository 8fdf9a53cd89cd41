/*
 * String constants used when building gateway requests: the protocol names, and a field name
 * excluded from the request parameters.
 */
namespace com.ixvonex.openapi.client.entity
{
    public class Constants
    {
        //协议：请求表单参数、JSON响应；也是URL中协议一段
        public const string CONTENT_TYPE_FORM = "form";
        public const string CONTENT_TYPE_JSON = "json";

        //大写首字母后等于此名的字段不作为请求参数发送
        public const string Field_getIsEndpointpublic = "IsEndpointpublic";
    }
}
