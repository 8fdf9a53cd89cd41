/*
 * Exception for gateway errors. The message is set through the constructor, and the error code and
 * message are stored separately through setters. ToString appends both, so they appear in logs
 * together with the stack trace.
 */
using System;

namespace com.ixvonex.openapi.client.exception
{
    /// <summary>
    /// 网关返回错误时抛出的异常，消息为网关的错误信息
    /// </summary>
    public class OceanException : Exception
    {
        private string error_code;
        private string error_message;

        public OceanException(string message) : base(message)
        {
        }

        public void setError_code(string error_code)
        {
            this.error_code = error_code;
        }

        public void setError_message(string error_message)
        {
            this.error_message = error_message;
        }

        public override string ToString()
        {
            // Fields never set print as empty, e.g. "[error_code=, error_message=]".
            return string.Format("{0} [error_code={1}, error_message={2}]", base.ToString(), error_code, error_message);
        }
    }
}
