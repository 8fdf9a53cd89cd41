// Stand-in for the company's servers. The real servers command other machines and are not rebuilt:
// this is one small server on 127.0.0.1 that lets the client's code run against this machine.
// This file holds the listener (websocket-sharp's HttpServer: HTTP and the websocket /ws share one
// port; a second, TLS one on its own port, SecurePort, serves the same routes for the open-API gateway,
// which the client calls over https only, with a self-signed certificate made at each start), the routing, what the server keeps, the reading of the client's ini and the ciphers that
// mirror the client's; the handlers are in Handlers.cs, SoapService.cs and GatewayService.cs.
//
// In-process (the tests' ServerFixture): new StandInServer(iniPath, dataFolder).Start() picks a free
// port; ServerHost is the value for the client's [ProServerURL] ServerHost.
// Alone: mono StandInServer.exe <port> <client-ini-path> <data-folder>   (port 0 = any free port)
//
// Every request is kept in the data folder as <route>-<n>.json (route = last segment of the path,
// n = 1, 2, ... per route) holding what was decoded from it; files it carried go in the folder
// <route>-<n>/ beside it. Keys come from the client's ini [Keys], the client's placeholders the
// defaults; the ini is read again at each request.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using WebSocketSharp.Server;

namespace IXTATIX.StandIn
{
    public sealed partial class StandInServer
    {
        /// <summary>Path of the company host's JSON endpoints; a route is this plus its name.</summary>
        public const string Prefix = "/lanrifen/xtts/encryt/";

        private readonly string iniPath;
        private readonly Dictionary<string, Func<Request, Reply>> routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> counters = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, string> wsClients = new ConcurrentDictionary<string, string>();
        private readonly object store = new object();
        private readonly Random random = new Random();
        private HttpServer http, https;

        // What the server keeps between requests (guarded by store).
        private readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        private readonly List<JObject> messages = new List<JObject>();
        private readonly Dictionary<string, JObject> companies = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<JObject>> signData = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, JToken> invNoBgd = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> areas = new List<string>();

        public StandInServer(string iniPath, string dataFolder, int port = 0)
        {
            this.iniPath = iniPath;
            DataFolder = Path.GetFullPath(dataFolder);
            Port = port;
            Directory.CreateDirectory(DataFolder);
            RegisterHandlers();
            RegisterSoapService();
            RegisterGatewayService();
        }

        partial void RegisterSoapService();
        partial void RegisterGatewayService();

        public string DataFolder { get; }
        public int Port { get; private set; }
        /// <summary>"127.0.0.1:port", the value for the client's [ProServerURL] ServerHost.</summary>
        public string ServerHost => "127.0.0.1:" + Port;
        /// <summary>The TLS listener's port and "127.0.0.1:port", the value for the client's [ProServerURL] DEFAULT_BASEURL.</summary>
        public int SecurePort { get; private set; }
        public string SecureHost => "127.0.0.1:" + SecurePort;
        /// <summary>The TLS listener's self-signed certificate (subject and IP name 127.0.0.1), made at Start.</summary>
        public X509Certificate2 Certificate { get; private set; }
        /// <summary>Full URL of a company-host route, e.g. Url("jobCZURL").</summary>
        public string Url(string name) => "http://" + ServerHost + Prefix + name;

        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: mono StandInServer.exe <port> <client-ini-path> <data-folder>");
                Environment.Exit(2);
            }
            var server = new StandInServer(args[1], args[2], int.Parse(args[0]));
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
            server.Start();
            Console.WriteLine("stand-in server on http://" + server.ServerHost + " (websocket ws://" + server.ServerHost + "/ws; gateway https://" + server.SecureHost + "), data in " + server.DataFolder);
            stop.WaitOne();
            server.Stop();
        }

        public void Start()
        {
            if (Port == 0)
                Port = FreePort();
            http = new HttpServer(IPAddress.Loopback, Port);
            http.Log.Output = (data, file) => { };
            EventHandler<HttpRequestEventArgs> dispatch = (o, e) => Dispatch(e);
            http.OnGet += dispatch;
            http.OnPost += dispatch;
            http.OnPut += dispatch;
            http.OnDelete += dispatch;
            http.AddWebSocketService<TaskSocket>("/ws", s => s.Server = this);
            http.Start();

            SecurePort = FreePort();
            Certificate = SelfSignedCertificate("127.0.0.1");
            https = new HttpServer(IPAddress.Loopback, SecurePort, true);
            https.Log.Output = (data, file) => { };
            https.SslConfiguration.ServerCertificate = Certificate;
            https.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            https.OnPost += dispatch;
            https.Start();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>An RSA certificate for the host (subject CN and IP address name), signed by its own key.</summary>
        private static X509Certificate2 SelfSignedCertificate(string host)
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
            var name = new X509Name("CN=" + host);
            var gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            gen.SetIssuerDN(name);
            gen.SetSubjectDN(name);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gen.SetPublicKey(pair.Public);
            gen.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.IPAddress, host)));
            var cert = gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private));
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("stand-in", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "stand-in".ToCharArray(), new SecureRandom());
                return new X509Certificate2(pfx.ToArray(), "stand-in", X509KeyStorageFlags.Exportable);
            }
        }

        public void Stop()
        {
            http?.Stop();
            http = null;
            https?.Stop();
            https = null;
            wsClients.Clear();
        }

        public void Route(string path, Func<Request, Reply> handler) => routes[path] = handler;

        private void Dispatch(HttpRequestEventArgs e)
        {
            var req = e.Request;
            Reply reply;
            try
            {
                string body;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string raw = req.RawUrl ?? "/";
                int q = raw.IndexOf('?');
                var request = new Request(req.HttpMethod, q < 0 ? raw : raw.Substring(0, q), q < 0 ? "" : raw.Substring(q + 1), body, req.Headers);
                reply = routes.TryGetValue(request.Path, out var handler)
                    ? handler(request)
                    : Reply.Json(new JObject { ["code"] = 404, ["msg"] = "no such route: " + request.Path }, 404);
            }
            catch (Exception ex)
            {
                reply = Reply.Json(new JObject { ["code"] = 500, ["msg"] = ex.Message }, 500);
            }
            var res = e.Response;
            res.StatusCode = reply.Status;
            res.ContentType = reply.ContentType;
            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body ?? "");
            res.ContentLength64 = bytes.Length;
            res.Close(bytes, true);
        }

        // ---- storage ----

        /// <summary>Keeps a payload as DataFolder/route-n.json (n counts per route from 1); returns the path.</summary>
        public string Save(string route, JToken payload)
        {
            string path;
            lock (counters)
            {
                counters.TryGetValue(route, out int n);
                do { n++; path = Path.Combine(DataFolder, route + "-" + n + ".json"); } while (File.Exists(path));
                counters[route] = n;
                File.WriteAllText(path, payload.ToString(Formatting.Indented), new UTF8Encoding(false));
            }
            return path;
        }

        /// <summary>Keeps a file that came with the request saved at savedJson, in the folder beside it.</summary>
        public string SaveAttachment(string savedJson, string fileName, byte[] content)
        {
            string dir = savedJson.Substring(0, savedJson.Length - ".json".Length);
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, Path.GetFileName(fileName.Replace('\\', '/')));
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>The files kept for a route, oldest first.</summary>
        public string[] Files(string route) =>
            Directory.GetFiles(DataFolder, route + "-*.json")
                .Select(f => new { f, m = Regex.Match(Path.GetFileName(f), "^" + Regex.Escape(route) + @"-(\d+)\.json$") })
                .Where(x => x.m.Success).OrderBy(x => int.Parse(x.m.Groups[1].Value)).Select(x => x.f).ToArray();

        /// <summary>Adds a server message (SVMsgInfo fields); a missing Guid is given one. Returns its Guid.</summary>
        public string SeedMessage(object message)
        {
            var m = JObject.FromObject(message);
            if (string.IsNullOrEmpty(Str(m, "Guid"))) m["Guid"] = Guid.NewGuid().ToString("N");
            lock (store) messages.Add(m);
            return Str(m, "Guid");
        }

        /// <summary>A copy of the messages the server holds now.</summary>
        public List<JObject> Messages { get { lock (store) return messages.Select(m => (JObject)m.DeepClone()).ToList(); } }

        /// <summary>Sets the settings (Pzxx fields) the server holds for a company, keyed by its Nsrsbh.</summary>
        public void SeedCompany(string nsrsbh, object settings) { lock (store) companies[nsrsbh] = JObject.FromObject(settings); }

        /// <summary>Adds an area (tax office code, as ConfigEntity.SwCode) whose online service is open.</summary>
        public void SeedArea(string swCode) { lock (store) areas.Add(swCode); }

        /// <summary>Adds a signing-data entry (JQDataInfo fields) for a company code.</summary>
        public void SeedSignData(string code, object jqDataInfo) { lock (store) SignList(code).Add(JObject.FromObject(jqDataInfo)); }

        private List<JObject> SignList(string code)
        {
            if (!signData.TryGetValue(code ?? "", out var list)) signData[code ?? ""] = list = new List<JObject>();
            return list;
        }

        // ---- websocket ----

        /// <summary>
        /// Sends one task message (a list of SVMsgInfo-shaped objects, as MessageCenter.onMsgHandler reads
        /// it, quotes written as &amp;quot; and braces as &amp;lt; and &amp;gt;) to every client connected with a valid token. Returns how many got it.
        /// </summary>
        public int PushTask(params object[] items)
        {
            string text = new JArray(items.Select(JToken.FromObject)).ToString(Formatting.None).Replace("\"", "&quot;").Replace("{", "&lt;").Replace("}", "&gt;");
            var host = http?.WebSocketServices["/ws"];
            int sent = 0;
            foreach (var id in wsClients.Keys)
            {
                try { host.Sessions.SendTo(text, id); sent++; }
                catch (Exception) { wsClients.TryRemove(id, out _); }
            }
            return sent;
        }

        /// <summary>How many clients are connected with a valid token.</summary>
        public int ConnectedClients => wsClients.Count;

        // ---- ini and crypto, as the client does them ----

        /// <summary>A value of the client's ini, or fallback when the file, section or key is absent.</summary>
        public string Setting(string section, string key, string fallback)
        {
            string current = null;
            if (iniPath != null && File.Exists(iniPath))
            {
                foreach (var raw in File.ReadAllLines(iniPath, Encoding.UTF8))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]")) { current = line.Substring(1, line.Length - 2).Trim(); continue; }
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(eq + 1).Trim();
                }
            }
            return fallback;
        }

        /// <summary>[Keys] member of the client's ini, the client's placeholder the default.</summary>
        public string Key(string member, string placeholder) => Setting("Keys", member, placeholder);

        /// <summary>3DES-CBC, key = UTF-8 bytes of key, IV = its first 8 bytes, Base64 out (ExtendLogic.EncodeCBCstr).</summary>
        public static string EncodeCBCstr(string data, string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(key), p = Encoding.UTF8.GetBytes(data);
            using (var des = new TripleDESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (var enc = des.CreateEncryptor(k, k.Take(8).ToArray()))
                return Convert.ToBase64String(enc.TransformFinalBlock(p, 0, p.Length));
        }

        /// <summary>Inverse of EncodeCBCstr, trailing '\0' trimmed; throws when the text does not decrypt.</summary>
        public static string DecodeCBCstr(string data, string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(key), c = Convert.FromBase64String(data);
            using (var des = new TripleDESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (var dec = des.CreateDecryptor(k, k.Take(8).ToArray()))
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(c, 0, c.Length)).TrimEnd('\0');
        }

        /// <summary>Inverse of BizFunction.DESEncrypt (3DES-ECB, PKCS7, Base64).</summary>
        public static string DecodeECB(string data, string key)
        {
            byte[] c = Convert.FromBase64String(data);
            using (var des = new TripleDESCryptoServiceProvider { Key = Encoding.UTF8.GetBytes(key), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
            using (var dec = des.CreateDecryptor())
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(c, 0, c.Length)).TrimEnd('\0');
        }

        /// <summary>Lower-case hex MD5 of the UTF-8 text (BizFunction.StringToMD5Hash).</summary>
        public static string Md5Hex(string s)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        }

        /// <summary>JSON text to a token, dates left as text; null when the text is not JSON.</summary>
        public static JToken Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    return JToken.ReadFrom(reader);
            }
            catch (JsonException) { return null; }
        }

        /// <summary>A field of a JSON object by name, any case; "" when absent.</summary>
        public static string Str(JObject o, string name)
        {
            var v = o?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return v == null || v.Type == JTokenType.Null ? "" : v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None);
        }
    }

    public sealed class Request
    {
        public Request(string method, string path, string query, string body, NameValueCollection headers)
        {
            Method = method; Path = path; Query = query; Body = body; Headers = headers;
        }

        public string Method { get; }
        public string Path { get; }
        public string Query { get; }
        public string Body { get; }
        public NameValueCollection Headers { get; }

        /// <summary>A query-string value as sent (percent-escapes decoded, '+' kept).</summary>
        public string QueryValue(string name)
        {
            string value = Field("&" + Query, name);
            return value != null && Regex.IsMatch(value, "%[0-9A-Fa-f]{2}") ? Uri.UnescapeDataString(value) : value;
        }

        /// <summary>
        /// A field of a URL-encoded form (BusinessDataBiz.HttpPost: "k=v&amp;k=v", each value URL-encoded),
        /// decoded as a server decodes it: '+' is a space.
        /// </summary>
        public string Form(string name) => WebUtility.UrlDecode(RawForm(name));

        /// <summary>
        /// A form field posted without encoding (HttpHelpers.CreatePostHttpResponseNoUrlEncode): the value
        /// runs to the next "&amp;name=" or the end. Exact case first, then any case.
        /// </summary>
        public string RawForm(string name) => Field("&" + Body, name);

        private static string Field(string text, string name)
        {
            var m = Regex.Match(text, "&" + Regex.Escape(name) + "=");
            if (!m.Success) m = Regex.Match(text, "&" + Regex.Escape(name) + "=", RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            int start = m.Index + m.Length;
            var next = Regex.Match(text.Substring(start), "&[A-Za-z0-9_]+=");
            return next.Success ? text.Substring(start, next.Index) : text.Substring(start);
        }
    }

    public sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public string Body = "";

        public static Reply Json(object o, int status = 200) =>
            new Reply { Status = status, Body = o is JToken t ? t.ToString(Formatting.None) : JsonConvert.SerializeObject(o) };

        public static Reply Text(string body, string contentType = "text/plain; charset=utf-8", int status = 200) =>
            new Reply { Status = status, ContentType = contentType, Body = body };
    }
}
