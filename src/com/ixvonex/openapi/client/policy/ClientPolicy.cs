/*
 * Holds the client's connection settings: the gateway host, the HTTP and HTTPS ports (80 and 443
 * unless changed), and the app key and signing secret.
 */
using System;

namespace com.ixvonex.openapi.client.policy
{
    /// <summary>
    /// 客户端策略：网关主机（可带端口，如 host:port）、端口、AppKey和签名密钥
    /// </summary>
    public class ClientPolicy
    {
        public ClientPolicy()
        {
            HttpPort = 80;
            HttpsPort = 443;
        }

        public String ServerHost { get; set; }

        public int HttpPort { get; set; }

        public int HttpsPort { get; set; }

        public String AppKey { get; set; }

        public String SecretKey { get; set; }
    }
}
