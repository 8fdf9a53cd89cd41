// Stand-in for the Aliyun OSS client's OssException: the error code the service would answer
// ("NoSuchKey" for a missing object).
using System;

namespace Aliyun.OpenServices.OpenStorageService
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }
    }
}
