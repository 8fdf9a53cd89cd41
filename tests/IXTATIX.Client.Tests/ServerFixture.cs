using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading;
using Aliyun.OpenServices.OpenStorageService;
using IXTATIX.Client.Common;
using IXTATIX.StandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>
    /// Starts the stand-in server on 127.0.0.1 and writes the client ini (IXTATIX_BGD_ClientConfig.ini in
    /// the test output folder) that points the program at it, before any test reaches the program's code.
    /// The program keeps its state in statics, so xunit.runner.json runs the collections one at a time.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        // 24 ASCII bytes each, as 3DES takes them; the stand-in server reads the same [Keys].
        public const string Key = "TestKey-DES-0123456789AB";
        public const string CryptKey = "TestKey-CRYPT-0123456789";
        public const string SerialKey = "TestKey-SERIAL-012345678";
        public const string CbcKey = "TestKey-CBC-0123456789AB";

        public ServerFixture()
        {
            Temp = Path.Combine(Path.GetTempPath(), "ixtatix-tests-" + Guid.NewGuid().ToString("N"));
            IniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IXTATIX_BGD_ClientConfig.ini");
            Server = new StandInServer(IniPath, Path.Combine(Temp, "server"));
            Server.Start();
            string host = Server.ServerHost;
            File.WriteAllText(IniPath, string.Join("\n",
                "[ProServerURL]", "ServerHost=" + host, "jobCZURL=" + Server.Url("jobCZURL"), "DEFAULT_BASEURL=" + Server.SecureHost,
                "[YCSB]", "SERVICE_PATH=http://" + host + StandInServer.SoapPath,
                "[Keys]", "KEY=" + Key, "Crypt_Key=" + CryptKey, "DES_SERIAL_Key=" + SerialKey, "CbcKey=" + CbcKey,
                "HttpCenterKeyString=test-http-center-key", ""));
            OssClient.StorageRoot = Path.Combine(Temp, "oss");
            // The gateway is called over https only: this process trusts the stand-in's own certificate, and no other one more.
            string standIn = Server.Certificate.GetCertHashString();
            ServicePointManager.ServerCertificateValidationCallback = (o, cert, chain, errors) =>
                errors == SslPolicyErrors.None || cert != null && cert.GetCertHashString() == standIn;
        }

        public StandInServer Server { get; }
        public string Temp { get; }
        public string IniPath { get; }

        /// <summary>The signed-in company the jobs act for, in the program's configuration.</summary>
        public static ConfigEntity Company()
        {
            ConfigEntity c = ConfigurationInfo.CfgEntity;
            c.HGDM = "4403960001"; c.Code = "91440300MA5TEST01X"; c.CName = "测试贸易有限公司"; c.Phone = "13800138000";
            c.QYLX = "1"; c.SwCode = "14403000000"; c.NsrdjNo = "440300MA5TEST01"; c.QyId = "qy-001"; c.UserGuid = "user-001";
            return c;
        }

        /// <summary>The payload the server kept for the last request on a route.</summary>
        public JObject Last(string route) => JObject.Parse(File.ReadAllText(Server.Files(route).Last()));

        /// <summary>Waits up to 10 s for a condition that another thread makes true.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            return condition();
        }

        public void Dispose()
        {
            Server.Stop();
            try { Directory.Delete(Temp, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
