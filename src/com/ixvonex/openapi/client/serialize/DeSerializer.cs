/*
 * Contract for reading a server response stream. A normal response becomes a ResponseWrapper for
 * the requested result type; an error response, with its status code, becomes an exception to
 * throw.
 */
using System.IO;
using com.ixvonex.openapi.client.entity;

namespace com.ixvonex.openapi.client.serialize
{
    /// <summary>
    /// 把服务器端的响应转换为结果对象，或把错误响应转换为异常
    /// </summary>
    public interface DeSerializer
    {
        string supportedContentType();

        ResponseWrapper deSerialize(Stream istream, System.Type resultType, string charSet);

        System.Exception buildException(Stream istream, int statusCode, string charSet);
    }
}
