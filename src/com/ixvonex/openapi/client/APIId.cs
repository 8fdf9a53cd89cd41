/*
 * A plain identifier for a gateway API; its properties stay null or zero until set.
 */
namespace com.ixvonex.openapi.client
{
    /// <summary>
    /// 开放平台API的标识：名称、命名空间和版本，三者与协议、AppKey一起组成请求的URL路径和签名串
    /// </summary>
    public class APIId
    {
        public string Name { get; set; }

        public string NamespaceValue { get; set; }

        public int Version { get; set; }
    }
}
