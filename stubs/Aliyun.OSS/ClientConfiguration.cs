// Stand-in for the Aliyun OSS client's ClientConfiguration: the proxy the program reads from the
// system settings. The local stand-in client sends nothing over the network and leaves them unused.
namespace Aliyun.OpenServices
{
    public class ClientConfiguration
    {
        public string ProxyHost { get; set; }

        public int ProxyPort { get; set; }
    }
}
