// Stand-in for the SOAP web service that BgdUpWebService calls (the client's [YCSB] SERVICE_PATH
// points at http://127.0.0.1:<port>/way/ycsb). The real service belongs to an outside system and is
// not rebuilt: this part of the stand-in server answers the one operation the client's proxy sends,
// CktsQyFw (document/literal, namespace http://impl.service.bgd.com, argument in0, result
// CktsQyFwReturn), with the RequestSOAPHeader (YHM, MM in http://authentication) required.
// The argument is the request JSON {SERVICE:{HEAD,BODY}} 3DES-CBC encrypted with the client's
// [Keys] CbcKey (placeholder CBC_KEY_PLACEHOLDER the default); the answer is encrypted the same way.
//   TRAN_ID EG010001 issues a transaction token: SERVICE.HEAD.RTN_STATUS_INFO {RTN_CODE "00000"},
//                    SERVICE.BODY.tokenInfo[0].TRAN_TOKEN.
//   TRAN_ID EG009951 takes an upload that carries an issued token (each token serves once):
//                    BGD_UPResult.DATA_MODEL.Response {RTN_CODE "2000"}, BGD_UPResult.MSG.Data, one
//                    entry per EXPAND.FILE (Base64 of a file path) with BINPUTFLAG "2000" or "4000"
//                    and SERR_MSG; an unknown or used token gets RTN_CODE "4001" and no data.
// A missing header, an argument that does not decrypt or an unknown operation gets a SOAP fault.
// Every call is kept in the data folder as ycsb-<n>.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXTATIX.StandIn
{
    public sealed partial class StandInServer
    {
        /// <summary>Path of the SOAP service, the value's path for the client's [YCSB] SERVICE_PATH.</summary>
        public const string SoapPath = "/way/ycsb";

        private const string SoapEnvNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ImplNs = "http://impl.service.bgd.com";
        private const string AuthNs = "http://authentication";

        private readonly HashSet<string> tranTokens = new HashSet<string>();

        private string CbcKey => Key("CbcKey", "CBC_KEY_PLACEHOLDER");

        partial void RegisterSoapService()
        {
            Route(SoapPath, HandleSoap);
        }

        private Reply HandleSoap(Request r)
        {
            const string route = "ycsb";
            XElement body, header;
            try
            {
                var envelope = XDocument.Parse(r.Body).Root;
                header = envelope.Element(XName.Get("Header", SoapEnvNs));
                body = envelope.Element(XName.Get("Body", SoapEnvNs));
            }
            catch (Exception ex)
            {
                Save(route, new JObject { ["error"] = "not a SOAP envelope: " + ex.Message, ["body"] = r.Body });
                return SoapFault("soap:Client", "not a SOAP envelope");
            }

            var auth = header?.Elements().FirstOrDefault(e => e.Name.LocalName == "RequestSOAPHeader");
            string yhm = (string)auth?.Element(XName.Get("YHM", AuthNs)) ?? "";
            string mm = (string)auth?.Element(XName.Get("MM", AuthNs)) ?? "";
            var call = body?.Elements().FirstOrDefault();
            var saved = new JObject { ["operation"] = call?.Name.LocalName, ["YHM"] = yhm, ["MM"] = mm };
            if (yhm == "" || mm == "")
            {
                saved["error"] = "no RequestSOAPHeader with YHM and MM";
                Save(route, saved);
                return SoapFault("soap:Client", "authentication header RequestSOAPHeader (YHM, MM) required");
            }
            if (call == null || call.Name != XName.Get("CktsQyFw", ImplNs))
            {
                saved["error"] = "unknown operation";
                Save(route, saved);
                return SoapFault("soap:Client", "unknown operation " + call?.Name);
            }

            string key = CbcKey;
            JObject request;
            try
            {
                request = Parse(DecodeCBCstr((string)call.Elements().FirstOrDefault(e => e.Name.LocalName == "in0") ?? "", key)) as JObject;
            }
            catch (Exception)
            {
                request = null;
            }
            var head = request?["SERVICE"]?["HEAD"] as JObject;
            if (head == null)
            {
                saved["error"] = "in0 is not a SERVICE request encrypted with CbcKey";
                Save(route, saved);
                return SoapFault("soap:Client", "in0 does not decrypt to a SERVICE request");
            }
            saved["request"] = request;

            JObject answer;
            switch (Str(head, "TRAN_ID"))
            {
                case "EG010001":
                    answer = IssueToken(head);
                    break;
                case "EG009951":
                    answer = TakeUpload(head, saved);
                    break;
                default:
                    answer = new JObject
                    {
                        ["SERVICE"] = new JObject
                        {
                            ["HEAD"] = ReplyHead(head, "99999", "unknown TRAN_ID " + Str(head, "TRAN_ID")),
                            ["BODY"] = new JObject()
                        }
                    };
                    break;
            }
            saved["reply"] = answer;
            Save(route, saved);

            string result = EncodeCBCstr(answer.ToString(Formatting.None), key);
            return Reply.Text(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"" + SoapEnvNs + "\"><soap:Body>" +
                "<CktsQyFwResponse xmlns=\"" + ImplNs + "\"><CktsQyFwReturn>" + SecurityElement.Escape(result) + "</CktsQyFwReturn></CktsQyFwResponse>" +
                "</soap:Body></soap:Envelope>",
                "text/xml; charset=utf-8");
        }

        private JObject IssueToken(JObject head)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (store) tranTokens.Add(token);
            return new JObject
            {
                ["SERVICE"] = new JObject
                {
                    ["HEAD"] = ReplyHead(head, "00000", "成功"),
                    ["BODY"] = new JObject { ["tokenInfo"] = new JArray(new JObject { ["TRAN_TOKEN"] = token }) }
                }
            };
        }

        private JObject TakeUpload(JObject head, JObject saved)
        {
            string token = Str(head, "TRAN_TOKEN");
            bool valid;
            lock (store) valid = token != "" && tranTokens.Remove(token);
            if (!valid)
            {
                saved["error"] = "no valid TRAN_TOKEN";
                return UploadResult("4001", "交易令牌无效或已使用", new JArray());
            }

            var data = new JArray();
            var files = new JArray();
            var expand = head["EXPAND"] as JObject;
            foreach (var item in (expand?["FILE"] as JArray ?? new JArray()).Select(t => t.Type == JTokenType.String ? (string)t : ""))
            {
                string path;
                try { path = Encoding.UTF8.GetString(Convert.FromBase64String(item)); }
                catch (FormatException) { path = null; }
                files.Add(path);
                data.Add(path == null || path.Trim() == ""
                    ? new JObject { ["FILE"] = item, ["BINPUTFLAG"] = "4000", ["SERR_MSG"] = "文件名不是Base64编码的路径" }
                    : new JObject { ["FILE"] = path, ["BINPUTFLAG"] = "2000", ["SERR_MSG"] = "" });
            }
            saved["files"] = files;
            return UploadResult("2000", "处理成功", data);
        }

        private static JObject UploadResult(string code, string msg, JArray data) => new JObject
        {
            ["BGD_UPResult"] = new JObject
            {
                ["DATA_MODEL"] = new JObject { ["Response"] = new JObject { ["RTN_CODE"] = code, ["RTN_MSG"] = msg } },
                ["MSG"] = new JObject { ["Data"] = data }
            }
        };

        private static JObject ReplyHead(JObject head, string code, string msg)
        {
            var reply = (JObject)head.DeepClone();
            reply["RTN_STATUS_INFO"] = new JObject { ["RTN_CODE"] = code, ["RTN_MSG"] = msg };
            return reply;
        }

        private static Reply SoapFault(string code, string message) => Reply.Text(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<soap:Envelope xmlns:soap=\"" + SoapEnvNs + "\"><soap:Body><soap:Fault>" +
            "<faultcode>" + code + "</faultcode><faultstring>" + SecurityElement.Escape(message) + "</faultstring>" +
            "</soap:Fault></soap:Body></soap:Envelope>",
            "text/xml; charset=utf-8", 500);
    }
}
