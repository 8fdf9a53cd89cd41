/*
 * Contract for turning a request object into a parameter map for the content type it reports.
 */
using System;
using System.Collections.Generic;

namespace com.ixvonex.openapi.client.serialize
{
    /// <summary>
    /// 把请求实体转换为请求参数
    /// </summary>
    public interface Serializer
    {
        string supportedContentType();

        Dictionary<string, Object> serialize(Object serializer);
    }
}
