/*
 * Gives the address and encryption key of the main server channel by delegating to
 * TOAD_FrameworkInfomation, so both values come from that central configuration.
 */
namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 主服务器通道（表单键 "0000"）的地址与加密密钥
    /// </summary>
    public static class Helper
    {
        public static class Connection
        {
            /// <summary>
            /// 主服务器接口URL：[ProServerURL] Connection
            /// </summary>
            public static string GetUrl()
            {
                // The URL is looked up under the name "Connection".
                return TOAD_FrameworkInfomation.ServerUrl("Connection");
            }
        }

        public static class Encrypt
        {
            /// <summary>
            /// 报文加密密钥（即 TOAD_FrameworkInfomation.KEY）
            /// </summary>
            public static string GetKey()
            {
                // Returned on each call, so a change to KEY takes effect immediately.
                return TOAD_FrameworkInfomation.KEY;
            }
        }
    }
}
