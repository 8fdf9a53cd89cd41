/*
 * Carries the deserialized response object, left untyped for the caller to cast.
 */
namespace com.ixvonex.openapi.client.entity
{
    /// <summary>
    /// 反序列化后的响应结果
    /// </summary>
    public class ResponseWrapper
    {
        public object Result { get; set; }
    }
}
