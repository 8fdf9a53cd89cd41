/*
 * Holds everything needed to send one gateway call: API identifier, entity, extra parameters and
 * access token.
 */
using System;
using System.Collections.Generic;

namespace com.ixvonex.openapi.client
{
    /// <summary>
    /// 一次API请求：API标识、请求实体（按公共字段序列化为表单参数）、附加参数和访问令牌
    /// </summary>
    public class Request
    {
        public Request()
        {
            // The dictionary is created here and its setter is private, so callers add entries but
            // can never replace it or see null.
            AddtionalParams = new Dictionary<string, Object>();
        }

        public APIId ApiId { get; set; }

        public Object RequestEntity { get; set; }

        public string AccessToken { get; set; }

        public Dictionary<string, Object> AddtionalParams { get; private set; }
    }
}
