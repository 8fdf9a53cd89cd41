// Stand-in for the company's servers (a server that commands other machines is not rebuilt).
// This file holds the HTTP/JSON handlers of the company host's endpoints the client posts to, and
// the websocket handler at /ws. Each handler decodes the request as the client encodes it (keys from
// the client's ini [Keys]), keeps what it received in the data folder, and answers the codes and
// fields the client reads; a request that does not decode or lacks its fields gets an error code.
// The serial/licence endpoints always refuse, whatever is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace IXTATIX.StandIn
{
    public sealed partial class StandInServer
    {
        // The client's DES_YZM_Key is fixed in its code (3DES accepts it); DES_SERIAL_Key comes from its ini.
        private const string YzmKey = "YOUR_DES_YZM_KEY";
        private string SerialKey => Key("DES_SERIAL_Key", "YOUR_DES_SERIAL_KEY");

        private void RegisterHandlers()
        {
            Route(Prefix + "sendMessage", SendMessage);
            Route(Prefix + "validateMessage", ValidateMessage);
            Route(Prefix + "generatorNo", GeneratorNo);
            Route(Prefix + "queryStatus", QueryStatus);
            Route(Prefix + "saveFeedBack", SaveFeedBack);
            Route(Prefix + "AddPopenidMapUrl", AddPopenidMap);
            Route(Prefix + "ServicesCommonUrl", ServicesCommon);
            Route(Prefix + "QueryAndUpdatePzxxNoSignUrl", r => MessageChannel(RouteOf(r), Parse(r.Form("Data")) as JObject));
            Route(Prefix + "Hx", Hx);
            Route(Prefix + "Connection", SignChannel);
            foreach (var name in new[] { "jobCZURL", "jobGCClientTime" })
                Route(Prefix + name, RefuseSerial);
            Route(Prefix + "getSerialNo", RefuseSerialSoap);
            // GetOnlineAreas (BraviVia login page): the areas whose online service is open, as seeded (SeedArea).
            Route("/orginfo/orgonline", r => { Save("orgonline", new JObject { ["method"] = r.Method }); lock (store) return Reply.Json(new JArray(areas)); });
        }

        private static string RouteOf(Request r) => r.Path.Substring(r.Path.LastIndexOf('/') + 1);

        private static Reply Answer(int code, string msg, JObject more = null)
        {
            var o = new JObject { ["code"] = code, ["msg"] = msg };
            if (more != null) o.Merge(more);
            return Reply.Json(o);
        }

        // Answer of the {Key, Tag, Data} channel: the client reads code, Code and HttpStatusCode.
        private static Reply MessageAnswer(int code, string msg, JToken data = null)
        {
            var o = new JObject { ["code"] = code, ["Code"] = code, ["HttpStatusCode"] = code, ["msg"] = msg };
            if (data != null) o["Data"] = data.ToString(Formatting.None);
            return Reply.Json(o);
        }

        /// <summary>A copy where each string holding JSON is replaced by what it holds.</summary>
        private static JToken Expand(JToken t, int depth = 0)
        {
            if (depth > 6) return t;
            switch (t)
            {
                case JObject o:
                    var copy = new JObject();
                    foreach (var p in o.Properties()) copy[p.Name] = Expand(p.Value, depth + 1);
                    return copy;
                case JArray a:
                    return new JArray(a.Select(x => Expand(x, depth + 1)));
                case JValue v when v.Type == JTokenType.String:
                    var inner = Parse((string)v);
                    return inner is JContainer ? Expand(inner, depth + 1) : v.DeepClone();
                default:
                    return t?.DeepClone();
            }
        }

        /// <summary>The first plain field of that name anywhere in an expanded payload; "" when none.</summary>
        private static string Find(JToken t, string name)
        {
            if (t is JObject o)
            {
                var v = o.GetValue(name, StringComparison.OrdinalIgnoreCase);
                if (v != null && !(v is JContainer)) return Str(o, name);
            }
            if (t is JContainer c)
                foreach (var child in c.Children())
                {
                    var found = Find(child is JProperty p ? p.Value : child, name);
                    if (found != "") return found;
                }
            return "";
        }

        private static void Set(JObject o, string name, JToken value)
        {
            var p = o.Properties().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (p != null) p.Value = value.DeepClone(); else o[name] = value.DeepClone();
        }

        // ---- SMS code (BusinessDataBiz.SendMessage / ValidateMessage): success is code 0 ----

        private Reply SendMessage(Request r)
        {
            var sent = Expand(Parse(r.Body));
            string phone = Find(sent, "phone");
            if (sent == null || phone == "")
            {
                Save(RouteOf(r), new JObject { ["error"] = "no phone", ["body"] = r.Body });
                return Answer(400, "no phone number in the request");
            }
            string code;
            lock (store) smsCodes[phone] = code = random.Next(0, 1000000).ToString("D6");
            Save(RouteOf(r), new JObject { ["phone"] = phone, ["code"] = code, ["request"] = sent });
            // The real server texts the code to the phone; run alone, the stand-in shows it here.
            Console.WriteLine("SMS to " + phone + ": " + code);
            return Answer(0, "code sent to " + phone);
        }

        private Reply ValidateMessage(Request r)
        {
            var sent = Expand(Parse(r.Body));
            string phone = Find(sent, "phone"), yzm = Find(sent, "yzm");
            bool match = false;
            if (phone != "" && yzm != "")
                lock (store)
                    if (smsCodes.TryGetValue(phone, out var code) && code == yzm) { match = true; smsCodes.Remove(phone); }
            Save(RouteOf(r), new JObject { ["phone"] = phone, ["yzm"] = yzm, ["match"] = match, ["request"] = sent ?? (JToken)r.Body });
            if (phone == "" || yzm == "") return Answer(400, "phone or code missing");
            return match ? Answer(0, "code accepted") : Answer(401, "code does not match the one sent to " + phone);
        }

        // ---- BGD numbers, old route (SerialUploadBgdNo): protocol = UploadBgdNoEntity, success code 200 ----

        private Reply GeneratorNo(Request r)
        {
            string route = RouteOf(r);
            var p = Parse(r.Form("protocol")) as JObject;
            JToken token = null;
            try { token = Parse(DecodeCBCstr(Str(p, "token"), YzmKey)); } catch (Exception) { }
            if (p == null || Str(p, "ywlx") != "6" || Str(p, "method") != "ReportBgdSns" || !(token is JObject))
            {
                Save(route, new JObject { ["error"] = "not a ReportBgdSns request with a valid token", ["protocol"] = r.Form("protocol") });
                return Answer(400, "ywlx 6 / ReportBgdSns with a token under DES_YZM_Key expected");
            }
            var numbers = p["body"] as JArray ?? new JArray();
            var files = Body2(p, b => b.Replace("$23", "+").Replace(",.", "/"));
            if (files == null)
            {
                Save(route, new JObject { ["error"] = "a file does not decode", ["protocol"] = p });
                return Answer(400, "body2 file content is not Base64 ($23 for +, ,. for /)");
            }
            string saved = Save(route, new JObject
            {
                ["ywlx"] = "6", ["method"] = "ReportBgdSns", ["token"] = token,
                ["yhTel"] = p["yhTel"], ["yhGuid"] = p["yhGuid"], ["body"] = numbers,
                ["files"] = new JArray(files.Select(f => f.Key))
            });
            foreach (var f in files) SaveAttachment(saved, f.Key, f.Value);
            return Answer(200, "received " + numbers.Count + " BGD numbers and " + files.Count + " files");
        }

        /// <summary>The files of body2 ({bgdFileName, bytes}), bytes Base64 after unescape; null when one does not decode.</summary>
        private static List<KeyValuePair<string, byte[]>> Body2(JObject p, Func<string, string> unescape)
        {
            try
            {
                return (p["body2"] as JArray ?? new JArray()).OfType<JObject>()
                    .Select(f => new KeyValuePair<string, byte[]>(Str(f, "bgdFileName"), Convert.FromBase64String(unescape(Str(f, "bytes"))))).ToList();
            }
            catch (FormatException) { return null; }
        }

        // ---- queryStatus: NoticeSerialBgdPath / AiUploadBgdNo {ywlx, method, param, body2}; InvnoBgdUpdate {Key, Tag, Data} ----

        private Reply QueryStatus(Request r)
        {
            string route = RouteOf(r);
            var p = Parse(r.Form("data")) as JObject;
            if (p != null && Str(p, "ywlx") == "" && p.GetValue("Data", StringComparison.OrdinalIgnoreCase) != null)
                return MessageChannel(route, p);
            JToken param = null;
            try { param = Parse(DecodeCBCstr(Str(p, "param"), SerialKey)); } catch (Exception) { }
            bool bgdPath = Str(p, "ywlx") == "updateYwBgdClpathForBravivia";
            if (p == null || Str(p, "ywlx") == "" || !(param is JObject) || (bgdPath && !((JObject)param).ContainsKey("bgdFileName")))
            {
                Save(route, new JObject { ["error"] = "no ywlx or param that decrypts under DES_SERIAL_Key", ["data"] = r.Form("data") });
                return Answer(400, "ywlx and param (3DES-CBC under DES_SERIAL_Key) expected");
            }
            var files = Body2(p, b => b.Replace("_", "+").Replace("-", "/"));
            if (files == null)
            {
                Save(route, new JObject { ["error"] = "a file does not decode", ["data"] = p });
                return Answer(400, "body2 file content is not Base64 (_ for +, - for /)");
            }
            string saved = Save(route, new JObject
            {
                ["ywlx"] = p["ywlx"], ["method"] = p["method"], ["param"] = param,
                ["files"] = new JArray(files.Select(f => f.Key))
            });
            foreach (var f in files) SaveAttachment(saved, f.Key, f.Value);
            var names = param["bgdFileName"] as JArray;
            return Answer(200, files.Count > 0 ? "received " + files.Count + " files"
                : names != null ? "recorded " + names.Count + " file paths" : "recorded " + Str(p, "ywlx"));
        }

        // ---- server messages: {Key, Tag, Data = 3DES-CBC(json, DES_SERIAL_Key)}; Key/Tag are hidden strings, so the
        //      operation is told by the shape of Data (NotifyMsgUpdate/Delete/Query, InvnoBgdUpdate/InvnoNullBgdQuery) ----

        private Reply MessageChannel(string route, JObject outer)
        {
            JObject inner = null;
            try { inner = Parse(DecodeCBCstr(Str(outer, "Data"), SerialKey)) as JObject; } catch (Exception) { }
            var saved = new JObject { ["Key"] = outer?["Key"], ["Tag"] = outer?["Tag"], ["Data"] = Expand(inner) };
            if (inner == null)
            {
                saved["error"] = "Data does not decrypt under DES_SERIAL_Key";
                saved["Data"] = outer?["Data"];
                Save(route, saved);
                return MessageAnswer(400, "Data (3DES-CBC under DES_SERIAL_Key) expected");
            }
            Reply reply;
            lock (store)
            {
                if (inner.GetValue("MsgDatas", StringComparison.OrdinalIgnoreCase) != null)
                {
                    var data = Parse(Str(Parse(Str(inner, "MsgDatas")) as JObject, "MsgData")) as JObject;
                    string guid = Str(data, "Guid");
                    var m = messages.FirstOrDefault(x => guid != "" && Str(x, "Guid") == guid);
                    if (m != null)
                        foreach (var p in data.Properties().Where(x => x.Name != "Guid")) Set(m, p.Name, p.Value);
                    saved["updated"] = m?.DeepClone();
                    reply = data == null ? MessageAnswer(400, "MsgDatas.MsgData expected")
                        : m == null ? MessageAnswer(404, "no message " + guid) : MessageAnswer(200, "message " + guid + " updated", new JArray(m));
                }
                else if (inner.GetValue("MsgInfo", StringComparison.OrdinalIgnoreCase) != null)
                {
                    string guid = Str(inner, "MsgInfo");
                    int removed = messages.RemoveAll(x => guid != "" && Str(x, "Guid") == guid);
                    reply = removed > 0 ? MessageAnswer(200, "message " + guid + " deleted") : MessageAnswer(404, "no message " + guid);
                }
                else if (inner.GetValue("InvNoBgdList", StringComparison.OrdinalIgnoreCase) != null)
                {
                    invNoBgd[Str(inner, "QyId")] = inner.GetValue("InvNoBgdList", StringComparison.OrdinalIgnoreCase).DeepClone();
                    reply = MessageAnswer(200, "list of " + Str(inner, "QyId") + " saved");
                }
                else if (inner.GetValue("MsgId", StringComparison.OrdinalIgnoreCase) != null)
                {
                    string msgId = Str(inner, "MsgId"), qyId = Str(inner, "QyId");
                    var found = messages.Where(x => (msgId == "" || Str(x, "MsgId") == msgId)
                        && (qyId == "" || Str(x, "qyId") == "" || Str(x, "qyId") == qyId)).ToList();
                    reply = MessageAnswer(200, found.Count + " messages", new JArray(found));
                }
                else if (Str(inner, "QyId") != "")
                {
                    reply = MessageAnswer(200, "list of " + Str(inner, "QyId"),
                        invNoBgd.TryGetValue(Str(inner, "QyId"), out var list) ? list : new JArray());
                }
                else reply = MessageAnswer(400, "unknown request");
            }
            Save(route, saved);
            return reply;
        }

        // ---- feedback and log (SaveSuggestPost): success is msg == EncodeCBCstr("INI", DES_YZM_Key) ----

        private Reply SaveFeedBack(Request r)
        {
            string route = RouteOf(r), datastr = r.RawForm("datastr") ?? "";
            JObject d = null;
            string logText = null;
            try
            {
                d = Parse(DecodeCBCstr(datastr.Replace("REPLACE_TO_1", "REPLACE_FROM_1").Replace("REPLACE_TO_2", "REPLACE_FROM_2"), YzmKey)) as JObject;
                if (d != null) logText = Encoding.UTF8.GetString(Convert.FromBase64String(Str(d, "logText")));
            }
            catch (Exception) { }
            var saved = new JObject { ["currentFolder"] = r.RawForm("currentFolder"), ["skssqq"] = r.RawForm("skssqq"), ["text"] = r.RawForm("text") };
            if (d == null || logText == null || Str(d, "logName") == "")
            {
                saved["error"] = "datastr does not decrypt under DES_YZM_Key to {logName, logText, ...}";
                saved["datastr"] = datastr;
                Save(route, saved);
                return Answer(400, "datastr (3DES-CBC under DES_YZM_Key) with logName and Base64 logText expected");
            }
            d["logText"] = logText;
            saved["datastr"] = d;
            Save(route, saved);
            return Answer(200, EncodeCBCstr("INI", YzmKey));
        }

        // ---- login record (UplodeLoginInfo): data = JSON signed with HttpHelper.HttpMD5 (kept, not checked) ----

        private Reply AddPopenidMap(Request r)
        {
            var d = Parse(r.Form("data")) as JObject;
            if (d == null || Str(d, "hgdm") == "" || Str(d, "sign") == "")
            {
                Save(RouteOf(r), new JObject { ["error"] = "no hgdm or sign", ["data"] = r.Form("data") });
                return Answer(400, "data with hgdm and sign expected");
            }
            Save(RouteOf(r), d);
            return Answer(200, "login of " + Str(d, "hgdm") + " recorded");
        }

        // ---- temporary OSS access (TestSerialSignState, read as OSSAccessDto): success is code 0 ----

        private Reply ServicesCommon(Request r)
        {
            string method = r.QueryValue("method") ?? r.Form("method") ?? "", client = r.QueryValue("client") ?? r.Form("client") ?? "";
            string prm = r.QueryValue("params") ?? r.Form("params") ?? "";
            var saved = new JObject { ["method"] = method, ["client"] = client, ["params"] = prm };
            // params is COption.dll's Crypt_Str output, which is not reproduced here: read only if it is plain Base64 JSON.
            JObject readable = null;
            try { readable = Parse(Encoding.UTF8.GetString(Convert.FromBase64String(prm.Replace('_', '+').Replace('-', '/')))) as JObject; } catch (Exception) { }
            saved["readable"] = readable;
            if (method != "w.v9.securityService.obtainTempPublicKeySecret.get" || prm == "")
            {
                Save(RouteOf(r), saved);
                return Reply.Json(new JObject { ["code"] = method == "" || prm == "" ? -2 : -1, ["success"] = false, ["message"] = "unknown method or no params" });
            }
            string folder = Str(readable, "FOLDER") != "" ? Str(readable, "FOLDER") : client;
            // Random strings with a fixed endpoint and bucket, expiring one hour after issue in
            // UTC. They grant no real storage access.
            var credentials = new JObject
            {
                ["accessKeyId"] = "STS." + RandomHex(8), ["accessKeySecret"] = RandomHex(16), ["securityToken"] = RandomHex(24),
                ["expiration"] = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ"),
                ["endPoint"] = "http://oss.local", ["bucketName"] = "standin-bgd", ["folderAddr"] = folder
            };
            saved["issued"] = credentials;
            Save(RouteOf(r), saved);
            return Reply.Json(new JObject
            {
                ["code"] = 0, ["success"] = true, ["message"] = "temporary access for " + folder, ["remainingErrorTimes"] = 0,
                ["credentials"] = credentials
            });
        }

        // ---- company settings (QyPzxxQuery / QyPzxxUpdate, form url=...): success is Code (and code) 200 with Result ----

        private Reply Hx(Request r)
        {
            var q = Parse(r.Form("url") ?? "") as JObject;
            string hx = Str(q, "hxpara"), secret = Str(q, "appSecret");
            if (secret != "" && hx.EndsWith(secret)) hx = hx.Substring(0, hx.Length - secret.Length);
            var p = Parse(hx.Replace('+', ' ')) as JObject;
            Save(RouteOf(r), new JObject { ["query"] = p ?? (JToken)hx, ["appSecret"] = secret, ["token"] = q?["token"] });
            string company = Str(p, "Nsrsbh") != "" ? Str(p, "Nsrsbh") : Str(p, "QPTdrbm");
            Reply Fail(int code, string msg) => Reply.Json(new JObject { ["Code"] = code, ["code"] = code, ["msg"] = msg });
            if (company == "") return Fail(400, "hxpara with Nsrsbh or QPTdrbm expected");
            JObject s;
            // QyPzxxUpdate sends the query's form with the settings in hxpara beside the query's own keys:
            // its non-null values are saved (for a company new to the server too) before the settings are answered.
            bool update = p.Properties().Any(x => !new[] { "QPTdrbm", "Nsrsbh", "Nsrmc", "ExeVersionFile" }.Contains(x.Name));
            lock (store)
            {
                if (!companies.TryGetValue(Str(p, "Nsrsbh"), out s) && !companies.TryGetValue(Str(p, "QPTdrbm"), out s) && update)
                    companies[company] = s = new JObject();
                if (update) s.Merge(new JObject(p.Properties().Where(x => x.Value.Type != JTokenType.Null)));
                s = (JObject)s?.DeepClone();
            }
            if (s == null) return Fail(404, "no settings for " + company);
            return Reply.Json(new JObject { ["Code"] = 200, ["code"] = 200, ["msg"] = "settings of " + company, ["Result"] = s.ToString(Formatting.None) });
        }

        // ---- signing data channel (Helper.Connection.GetUrl(), form 0000 = {datatype, gj, "1": string.Encrypt(json, Helper.Encrypt.GetKey())}):
        //      gj 1 NotifyMsgDeleteOnMain, 2 Md5SignListQuery, 3 Md5SignListUpdate; success is returncode 200 ----

        private Reply SignChannel(Request r)
        {
            string route = RouteOf(r);
            var outer = Parse(r.Form("0000")) as JObject;
            string gj = Str(outer, "gj"), enc = Str(outer, "1");
            JObject inner = null;
            // datatype 1: field 1 is string.Encrypt, i.e. BizFunction.DESEncrypt (3DES-ECB) under [Keys] KEY.
            try { inner = Parse(Str(outer, "datatype") == "1" ? DecodeECB(enc, Key("KEY", "YOUR_DES_KEY")) : enc) as JObject; } catch (Exception) { }
            Reply Ret(int code, string msg, JToken data = null)
            {
                var o = new JObject { ["returncode"] = code, ["code"] = code, ["msg"] = msg };
                if (data != null) o["JQRw_data"] = data.ToString(Formatting.None);
                return Reply.Json(o);
            }
            Save(route, new JObject { ["gj"] = gj, ["datatype"] = Str(outer, "datatype"), ["data"] = inner ?? (JToken)enc });
            if (inner == null) return Ret(400, "field 1 does not decrypt under [Keys] KEY");
            string code = Str(inner, "code");
            lock (store)
            {
                switch (gj)
                {
                    case "1":
                        var ids = (inner["ids"] as JArray ?? new JArray()).Select(x => x.ToString()).ToList();
                        int removed = messages.RemoveAll(x => ids.Contains(Str(x, "svmsgid")));
                        return removed > 0 ? Ret(200, removed + " messages deleted") : Ret(404, "no message " + string.Join(",", ids));
                    case "2":
                        return Ret(200, "signing data of " + code, new JArray(SignList(code)));
                    case "3":
                        var list = SignList(code);
                        var entry = list.FirstOrDefault(x => Str(x, "fileName") == Str(inner, "isrt"));
                        if (entry == null) list.Add(entry = new JObject { ["fileName"] = inner["isrt"] });
                        entry["path"] = inner["xhlast"]; entry["version"] = inner["sj"]; entry["type"] = inner["dwdm"];
                        entry["md5Sign"] = inner["md5"]; entry["zt"] = inner["zt"];
                        return Ret(200, "signing data " + Str(inner, "isrt") + " of " + code + " saved");
                    default:
                        return Ret(400, "unknown gj " + gj);
                }
            }
        }

        // ---- serial/licence (ClientQuerySerial/CheckZcsq via jobCZURL, Serial_GetTime via jobGCClientTime,
        //      the WCF GetSerialNoPortType): always refused, whatever is sent ----

        private Reply RefuseSerial(Request r)
        {
            string route = RouteOf(r);
            var proto = Parse(r.Form("protocol")) as JObject;
            JObject inner = null;
            try { inner = Parse(DecodeCBCstr(Str(proto, "data"), YzmKey)) as JObject; } catch (Exception) { }
            Save(route, new JObject { ["method"] = r.Method, ["refused"] = true, ["protocol"] = inner ?? (JToken)(r.Form("protocol") ?? ""), ["tcId"] = r.Form("tcId"), ["body"] = r.Body });
            if (route == "jobGCClientTime") return Reply.Text("refused", status: 403);
            var answer = new JObject { ["code"] = 403, ["msg"] = "refused: the stand-in server grants no serial" };
            // With cpId "52" the client decrypts the reply; that request is the one whose data carries no ywlx.
            return inner != null && Str(inner, "ywlx") == ""
                ? Reply.Text(EncodeCBCstr(answer.ToString(Formatting.None), YzmKey))
                : Reply.Json(answer);
        }

        private Reply RefuseSerialSoap(Request r)
        {
            Save(RouteOf(r), new JObject { ["refused"] = true, ["soapAction"] = r.Headers?["SOAPAction"], ["body"] = r.Body });
            return Reply.Text("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Server</faultcode>"
                + "<faultstring>refused: the stand-in server grants no serial</faultstring></s:Fault></s:Body></s:Envelope>", "text/xml; charset=utf-8", 500);
        }

        // ---- websocket /ws: the token is the query, Base64 of {cpcode, time, key = MD5(cpcode+time), from "connection"} ----

        internal string AcceptToken(string id, string query)
        {
            string raw = (query ?? "").TrimStart('?');
            if (raw.Contains("%")) raw = Uri.UnescapeDataString(raw);
            raw = raw.Replace(' ', '+');
            JObject t = null;
            try { t = Parse(Encoding.UTF8.GetString(Convert.FromBase64String(raw))) as JObject; } catch (FormatException) { }
            string cpcode = Str(t, "cpcode"), key = Str(t, "key");
            bool ok = t != null && key != "" && string.Equals(key, Md5Hex(cpcode + Str(t, "time")), StringComparison.OrdinalIgnoreCase)
                && Str(t, "from") == "connection";
            Save("wsconnect", new JObject { ["token"] = raw, ["decoded"] = t, ["accepted"] = ok });
            if (ok) wsClients[id] = cpcode;
            return ok ? cpcode : null;
        }

        internal void KeepReply(string cpcode, string data) =>
            Save("ws", new JObject { ["cpcode"] = cpcode, ["reply"] = Parse(data) ?? (JToken)data });

        internal void Forget(string id) => wsClients.TryRemove(id, out _);
    }

    /// <summary>One client of /ws: refused (closed, 1008) unless its token is valid; its replies are kept as ws-n.json.</summary>
    internal sealed class TaskSocket : WebSocketBehavior
    {
        internal StandInServer Server;
        private string cpcode;

        protected override void OnOpen()
        {
            cpcode = Server.AcceptToken(ID, Context.RequestUri.Query);
            if (cpcode == null) Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "bad token");
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (cpcode != null && e.IsText) Server.KeepReply(cpcode, e.Data);
        }

        protected override void OnClose(CloseEventArgs e) => Server.Forget(ID);
    }
}
