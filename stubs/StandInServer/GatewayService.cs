// Stand-in for the open-API gateway that BgdUploadOSS calls through SyncAPIClient/HttpClient over https
// (the client's [ProServerURL] DEFAULT_BASEURL = SecureHost, "127.0.0.1:<TLS port>", points it here). The real gateway
// is an outside company's and is not rebuilt: this part of the stand-in server serves the two APIs
// the client names, at
//   /param2/form/1/ali.intl.onetouch/{applyOssLoginToken|notifyFileImport}/<app key>
// (the client's DEFAULT_APP_KEY, fixed in its code), form-posted (URL-encoded).
// Each call must carry _signature = upper-case hex HMAC-SHA1 (key: UTF-8 of the client's
// DEFAULT_SECRET_KEY, fixed in its code) of the UTF-8 text
// "form/1/<namespace>/<api>/<app key>" followed by name+value of every other parameter in ordinal
// name order; a missing or wrong signature is refused with HTTP 401 and {error_code, error_message}.
//   applyOssLoginToken -> {code "200", data {accessKeyId, accessKeySecret, securityToken, expiration}, success "true"}
//   notifyFileImport   -> needs notifyFileName, fileName and a 32-hex fileMd5;
//                         {code "200", data <notifyFileName>, success "true"} or code "400", success "false".
// Every call is kept in the data folder as <api>-<n>.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace IXTATIX.StandIn
{
    public sealed partial class StandInServer
    {
        // BgdUploadOSS.DEFAULT_APP_KEY and DEFAULT_SECRET_KEY.
        private const string GatewayAppKey = "YOUR_APP_KEY";
        private const string GatewaySecret = "YOUR_SECRET_KEY";

        partial void RegisterGatewayService()
        {
            // The namespace and version BgdUploadOSS names.
            Route("/param2/form/1/ali.intl.onetouch/applyOssLoginToken/" + GatewayAppKey, r => Gateway(r, ApplyOssLoginToken));
            Route("/param2/form/1/ali.intl.onetouch/notifyFileImport/" + GatewayAppKey, r => Gateway(r, NotifyFileImport));
        }

        private Reply Gateway(Request r, Func<Dictionary<string, string>, JObject, JObject> api)
        {
            // The signed base string is the path after "/param2/": protocol/version/namespace/api/appKey.
            string baseString = r.Path.Substring("/param2/".Length);
            string name = baseString.Split('/')[3];
            var parameters = FormFields(r.Query);
            foreach (var field in FormFields(r.Body)) parameters[field.Key] = field.Value;
            var saved = new JObject { ["api"] = name, ["params"] = JObject.FromObject(parameters) };

            parameters.TryGetValue("_signature", out string signature);
            parameters.Remove("_signature");
            if (string.IsNullOrEmpty(signature) || !string.Equals(signature, GatewaySign(baseString, parameters, GatewaySecret), StringComparison.OrdinalIgnoreCase))
            {
                saved["error"] = "signature missing or wrong";
                Save(name, saved);
                return Reply.Json(new JObject { ["error_code"] = "401", ["error_message"] = "Request need signature or signature is invalid" }, 401);
            }

            JObject answer = api(parameters, saved);
            saved["reply"] = answer;
            Save(name, saved);
            return Reply.Json(answer);
        }

        private JObject ApplyOssLoginToken(Dictionary<string, string> parameters, JObject saved)
        {
            return new JObject
            {
                ["code"] = "200",
                ["data"] = new JObject
                {
                    ["accessKeyId"] = "STS." + RandomHex(8),
                    ["accessKeySecret"] = RandomHex(16),
                    ["securityToken"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N"))),
                    ["expiration"] = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture)
                },
                ["success"] = "true"
            };
        }

        private JObject NotifyFileImport(Dictionary<string, string> parameters, JObject saved)
        {
            string Field(string n) => parameters.TryGetValue(n, out string v) ? v ?? "" : "";
            string missing = new[] { "notifyFileName", "fileName", "fileMd5" }.FirstOrDefault(n => Field(n).Trim() == "");
            if (missing == null && !Regex.IsMatch(Field("fileMd5"), "^[0-9A-Fa-f]{32}$")) missing = "fileMd5";
            if (missing != null)
            {
                saved["error"] = "missing or invalid " + missing;
                return new JObject { ["code"] = "400", ["data"] = "missing or invalid " + missing, ["success"] = "false" };
            }
            return new JObject { ["code"] = "200", ["data"] = Field("notifyFileName"), ["success"] = "true" };
        }

        /// <summary>Upper-case hex HMAC-SHA1 over the base string and the parameters' name+value in ordinal name order.</summary>
        private static string GatewaySign(string baseString, IDictionary<string, string> parameters, string secret)
        {
            var text = new StringBuilder(baseString);
            foreach (var name in parameters.Keys.OrderBy(k => k, StringComparer.Ordinal))
                text.Append(name).Append(parameters[name]);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
                return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(text.ToString())).Select(b => b.ToString("X2")));
        }

        /// <summary>name=value pairs of a URL-encoded form or query ("a=1&amp;b=2&amp;"); empty pieces skipped.</summary>
        private static Dictionary<string, string> FormFields(string text)
        {
            var fields = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var piece in (text ?? "").Split('&'))
            {
                if (piece == "") continue;
                int eq = piece.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? piece : piece.Substring(0, eq));
                fields[name] = eq < 0 ? "" : WebUtility.UrlDecode(piece.Substring(eq + 1));
            }
            return fields;
        }

        private string RandomHex(int bytes)
        {
            var b = new byte[bytes];
            lock (store) random.NextBytes(b);
            return string.Concat(b.Select(x => x.ToString("X2")));
        }
    }
}
