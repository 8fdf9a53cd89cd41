/*
 * Client-side calls for checking an SMS code, fetching a challenge, querying and uploading serial
 * data, reading the server time and sending feedback, plus the two HTTP POST helpers and the JSON
 * parser the whole class uses. Each public method builds a request body with a private Gen or Get
 * helper, posts it, and parses the reply into a CompactPostRes or a simple value. Every step logs
 * exceptions and returns a default instead of throwing. One HttpPost sends a raw JSON body and
 * also parses the reply into its ref argument; the other sends URL-encoded form fields and returns
 * the reply text. The serial requests encrypt their company fields with DES_YZM_Key and send the
 * ciphertext in a data or token field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using IXTATIX.Client.Log;
using System.Collections;
using IXTATIX.Client.Sign;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXTATIX.Client.Common {
    public partial class BusinessDataBiz {
        //验证短信验证码 - 接口T00021
        public static bool ValidateMessage(string phone, string yzm,string cName,string hgdm,string shxyNo,string qylx,string sellerId) {
            CompactPostRes res;
            bool rtn = false;
            try {
                string text = GenValidateMessagePara(phone, yzm, cName, hgdm, shxyNo,qylx,sellerId);
                // An empty body means GenValidateMessagePara failed, so no request is made.
                if (string.IsNullOrEmpty(text)) {
                    return false;
                }
                res = new CompactPostRes();
                // Uses the JSON-body HttpPost, which fills res from the reply and returns an empty
                // string on any failure.
                if (string.IsNullOrEmpty(HttpPost(TOAD_FrameworkInfomation.jobSAURL,
                                                                 text, ref res))) {
                    return rtn;
                }

                // Success needs a reply that is not empty and whose code equals 0 (00 is the same
                // value); any other code gives false.
                if (res.code != 00) { 
                return rtn;}
                rtn = true;
            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString()); rtn = false;
            }
            return rtn;
        }

        /// <summary>
        /// Unlike the serial query, this payload is not encrypted. The fields are serialized to a
        /// JSON string and wrapped with the cpId from TOAD_FrameworkInfomation.HardwareWritePro.
        /// </summary>
        private static string GenValidateMessagePara(string phone, string yzm,string cName,string hgdm, string shxyNo, string qylx, string sellerId) {
            string rtn = "";
            try {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                Dictionary<string, string> dicRes = new Dictionary<string, string>();
                dic.Add("phone", phone);
                dic.Add("yzm", yzm);
                dic.Add("cName", cName);
                dic.Add("hgdm", hgdm);
                dic.Add("shxyNo", shxyNo);
                dic.Add("qylx", qylx);
                dic.Add("sellerId", sellerId);
                string data = GenDataEntity(dic);
                dicRes.Add("data", data);
                dicRes.Add("cpId", TOAD_FrameworkInfomation.HardwareWritePro.CpId);
                rtn = GenDataEntity(dicRes);
            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString()); rtn = "";
            }
            return rtn;
        }
    
        private static string ClientChallenge() {
            string rtn = string.Empty, desDataStr;
            try {
                IDictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("tcId", TOAD_FrameworkInfomation.HardwareWritePro.TcId);
                // Posts only tcId as a form field; a failed post returns an empty string, which
                // fails the Contains test below.
                desDataStr = HttpPost(TOAD_FrameworkInfomation.callJobTQURL, dic);

                if (!desDataStr.Contains("challenge")) { return string.Empty; } 
                // Takes the 32 characters that start right after the 9-letter word challenge. A
                // reply too short for that makes Substring throw, which is caught and yields an
                // empty string.
                desDataStr = desDataStr.Substring(desDataStr.IndexOf("challenge") + 9, 32);
                rtn = desDataStr;
            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString());
                rtn = string.Empty;
            }
            return rtn;
        }   


        #region internal方法
        /// <summary>
        /// 向接口url发送json类的http请求
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="PostDataStr"></param>
        /// <returns></returns>
     public static string HttpPost(string Url, string PostDataStr, ref CompactPostRes res)
        {
            try
            {
                // Sends PostDataStr as a raw JSON body, unlike the form overload below.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Url);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";

                #region 添加Post 参数
                byte[] data = System.Text.Encoding.UTF8.GetBytes(PostDataStr);
                // ContentLength is the UTF-8 byte count, not the character count, so a body with
                // non-ASCII text still declares the right length.
                httpWebRequest.ContentLength = data.Length;
                using (Stream reqStream = httpWebRequest.GetRequestStream())
                {
                    using (StreamWriter sw = new StreamWriter(reqStream))
                    {
                        sw.Write(PostDataStr);
                    }
                }

                #endregion

                HttpWebResponse resp = (HttpWebResponse)httpWebRequest.GetResponse();
                string ContentEncoding = resp.ContentEncoding;
                if (ContentEncoding == null || ContentEncoding.Length < 1)
                {
                    ContentEncoding = "UTF-8"; //默认编码 

                }
                string rtnHttp = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(ContentEncoding)).ReadToEnd();
                // Closing the response gives its connection back for the next request.
                resp.Close();

                // res is overwritten with the parsed reply before the text is returned. If parsing
                // throws, the method returns an empty string and res keeps what the caller passed
                // in.
                res = DeserializeJsonToObject<CompactPostRes>(rtnHttp);

                return rtnHttp;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// %%:-核心表单提交post数据到api-:%%
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="parmars"></param>
        public static string HttpPost(string Url, IDictionary<string, string> parameters, int timeOut = 30000)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                // With keep-alive off and HTTP/1.0, each call uses its own connection.
                request.KeepAlive = false;
                request.ProtocolVersion = HttpVersion.Version10;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // timeOut is in milliseconds and limits the wait for the response; the default is
                // 30000.
                request.Timeout = timeOut;

                #region 添加Post 参数

                // With null or no parameters nothing is sent and an empty string is returned,
                // which callers read as a failure.
                if (parameters != null && parameters.Count > 0)
                {
                    StringBuilder buffer = new StringBuilder();
                    // Each value is URL-encoded as UTF-8 but keys are not, so {Data: "a b"}
                    // becomes Data=a+b. The leading & added here is trimmed before sending.
                    buffer.Append("&").Append(string.Join("&", parameters.Select(x => x.Key + "=" + urlEncode(x.Value, Encoding.UTF8)).ToArray()));

                    // The body is the fields alone; the URL is where the request goes, not a field.
                    byte[] data = Encoding.UTF8.GetBytes(buffer.ToString().TrimStart('&'));
                    request.ContentLength = data.Length;
                    Stream outStream = request.GetRequestStream();
                    outStream.Write(data, 0, data.Length);
                    outStream.Close();

                    HttpWebResponse resp = (HttpWebResponse)request.GetResponse();
                    string ContentEncoding = resp.ContentEncoding;
                    if (ContentEncoding == null || ContentEncoding.Length < 1)
                    {
                        ContentEncoding = "UTF-8"; //默认编码 

                    }
                    string rtnHttp = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(ContentEncoding)).ReadToEnd();
                    // Closing the response gives its connection back for the next request.
                    resp.Close();
                    return rtnHttp;

                }
                else
                {
                    return string.Empty;
                }
                #endregion

            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// %%:-用 Newtonsoft 第三方组件专业解析json对象-:%%
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T DeserializeJsonToObject<T>(string json)
        {
            // Newtonsoft throws on malformed JSON, and every call in this class sits inside a try
            // block that logs it.
            return JsonConvert.DeserializeObject<T>(json);
        }
        #endregion
        /// <summary>
        /// 客户端序列号请求,序列号认证,产品id:52
        /// </summary>
        /// <param name="hgdm"></param>
        /// <param name="shxyNo"></param>
        /// <param name="qylx"></param>
        /// <param name="cName"></param>
        /// <param name="phone"></param>
        /// <param name="cpId"></param>
        /// <param name="tcId"></param>
        /// <returns></returns>
        public static CompactPostRes ClientQuerySerial(string hgdm, string shxyNo, string qylx, string cName, string phone, string cpId = "52", string tcId = "537") {
            CompactPostRes rtn = new CompactPostRes();
            try {
                string txPara = string.Empty;
                #region 官网渠道去调用包含证书方法
                // cpId 52 uses the short encrypted query from StringQueshQuery and expects an
                // encrypted reply. Any other cpId sends the full registration fields and reads the
                // reply as plain JSON.
                if ("52".Equals(cpId)) {
                    txPara = StringQueshQuery(hgdm, shxyNo);
                } else {
                    txPara = GetQuerySerialPara(hgdm, shxyNo, qylx, cName, phone, cpId, tcId);
                }
                if (string.IsNullOrEmpty(txPara)) {
                    return rtn;
                }
                IDictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("protocol", txPara);

                IniFile iniFile = new IniFile();
                // The address stored in the ini file under ProServerURL/jobCZURL takes precedence,
                // and the built-in jobCZURL is used only when that entry is empty.
                string url = iniFile.IniReadValue("ProServerURL", "jobCZURL", TOAD_FrameworkInfomation.IniFilePath);
                if (string.IsNullOrEmpty(url)) {
                    url = TOAD_FrameworkInfomation.jobCZURL;
                }

                string jsonResult = HttpPost(url, dic);
                if ("52".Equals(cpId)) {
                    // Only the cpId 52 reply is decrypted with DES_YZM_Key before parsing.
                    jsonResult = ExtendLogic.DecodeCBCstr(jsonResult, TOAD_FrameworkInfomation.DES_YZM_Key);
                }
                if (!string.IsNullOrEmpty(jsonResult)) {
                    rtn = DeserializeJsonToObject<CompactPostRes>(jsonResult);
                }
                #endregion

            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString());
            }
            return rtn;
        }

        #region private

        private static string StringQueshQuery(object hgdm, object shxyNo) {
            string rtn = "";
            try {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                Dictionary<string, string> dicRes = new Dictionary<string, string>();

                // Sends TOAD_FrameworkInfomation.CpId, not the cpId argument of ClientQuerySerial.
                // The object parameters must hold strings, or the casts throw and the caught error
                // yields an empty string.
                dic.Add("hgdm", (string)hgdm);
                dic.Add("shxyNo", (string)shxyNo);
                dic.Add("cpId", TOAD_FrameworkInfomation.CpId);
                string valueBody = GenDataEntity(dic);
                valueBody = ExtendLogic.EncodeCBCstr(valueBody, TOAD_FrameworkInfomation.DES_YZM_Key);

                dicRes.Add("data", valueBody);
                rtn = GenDataEntity(dicRes);
            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString()); rtn = "";
            }
            return rtn;
        }

        private static string GetQuerySerialPara(object hgdm, object shxyNo, object qylx, object cName, object phone, object cpId, object tcId) {
            string rtn = "";
            try {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                Dictionary<string, string> dicRes = new Dictionary<string, string>();
                dic.Add("hgdm", (string)hgdm);
                dic.Add("shxyNo", (string)shxyNo);
                dic.Add("qylx", (string)qylx);
                dic.Add("cName", (string)cName);
                dic.Add("phone", (string)phone);
                dic.Add("tcId", (string)tcId);
                dic.Add("ywlx", "1");
                // The period starts today and ends one year later less one day, so it spans one
                // year counted inclusively; both dates are formatted as yyyyMMdd.
                dic.Add("iCertEndTime", DateTime.Now.ToString("yyyyMMdd"));
                dic.Add("iYXQ", DateTime.Now.AddYears(1).AddDays(-1).ToString("yyyyMMdd"));
                dic.Add("cpId", (string)cpId);
                string valueBody = GenDataEntity(dic);
                // The whole field set is encrypted with DES_YZM_Key and sent as the data value of
                // an outer JSON object.
                valueBody = ExtendLogic.EncodeCBCstr(valueBody, TOAD_FrameworkInfomation.DES_YZM_Key);
                dicRes.Add("data", valueBody);
                rtn = GenDataEntity(dicRes);
            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString()); rtn = "";
            }
            return rtn;
        }

        /// <summary>
        /// %%:-获取客户端的时间 - 接口T00071-:%%
        /// </summary>
        /// <returns></returns>
        public static DateTime Serial_GetTime() {
            // The local clock is the fallback whenever the request fails or returns nothing.
            DateTime date = DateTime.Now;
            
            #region 获取客户端的时间 - 接口T00071
            // Created outside the try block, so an invalid address throws to the caller instead of
            // falling back to the local time.
            WebRequest webRequest = WebRequest.Create(TOAD_FrameworkInfomation.jobGCClientTime);
            try {
                using (StreamReader sr = new StreamReader(webRequest.GetResponse().GetResponseStream())) {
                    if (sr != null) {
                        // Peek returns -1 at the end of the stream, so an empty reply keeps the
                        // local time. Only the first line is parsed; a text that DateTime.Parse
                        // rejects throws and is logged, and the local time is kept.
                        if (sr.Peek() > 0) {
                            date = DateTime.Parse(sr.ReadLine());
                        }
                    }
                }
            } catch (Exception ex) {
                Logger.Writer.Error(ex.ToString());
            }
            #endregion
         

            return date;
        }
        #endregion

        public static CompactPostRes SerialUploadBgdNo(string hgdm, string shxyNo, string yhTel, string yhGuid, List<BgdNoEntity> bgdNoList,List<string> bgdData,List<string> bgdFileName)
        {
            CompactPostRes compactPostRes = new CompactPostRes();
            try
            {
                string jsonpara = GetSerialUploadBgdNoPara(hgdm, shxyNo, yhTel, yhGuid, bgdNoList,bgdData,bgdFileName);
                // An empty body means the parameter builder failed, so nothing is posted and the
                // empty object is returned.
                if (string.IsNullOrEmpty(jsonpara))
                {
                    return compactPostRes;
                }

                IDictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("protocol", jsonpara);

                string jsonResult = HttpPost(TOAD_FrameworkInfomation.SerialAndUploadBgdNoUrl, dic);

                if (!string.IsNullOrEmpty(jsonResult))
                {
                    compactPostRes = DeserializeJsonToObject<CompactPostRes>(jsonResult);
                }

                // An empty reply leaves the fresh object, whose code goes through the same check.
                // Any code other than 200 logs msg, and the object is returned either way.
                if (compactPostRes.code != 200)
                {
                    Logger.Writer.Error(compactPostRes.msg);
                }
            
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return compactPostRes;
        }

        private static string GetSerialUploadBgdNoPara(string hgdm, string shxyNo, string yhTel, string yhGuid, List<BgdNoEntity> bgdNoList,List<string> bgdData,List<string> bgdFileName)
        {
            string rtn = "";
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("hgdm", hgdm);
                dic.Add("shxyNo", shxyNo);
                dic.Add("cpId", TOAD_FrameworkInfomation.CpId);
                string jsonstr = Newtonsoft.Json.JsonConvert.SerializeObject(dic);
                jsonstr = ExtendLogic.EncodeCBCstr(jsonstr, TOAD_FrameworkInfomation.DES_YZM_Key);

                UploadBgdNoEntity uploadbgd = new UploadBgdNoEntity();
                // ywlx 6 and method ReportBgdSns are fixed for this upload, and the encrypted
                // company fields go in token rather than in data.
                uploadbgd.ywlx= "6";
                uploadbgd.method = "ReportBgdSns";
                uploadbgd.token = jsonstr;
                uploadbgd.yhTel = yhTel;
                uploadbgd.yhGuid = yhGuid;
                uploadbgd.body = bgdNoList;

                List<BgdFileEntity> listbgds = new List<BgdFileEntity>();
                BgdFileEntity bgdfile = new BgdFileEntity();
                // bgdFileName is read at each index of bgdData, so it must be at least as long. A
                // shorter list throws, the caught error yields an empty string, and no upload is
                // sent.
                for (int i = 0; i < bgdData.Count; i++)
                {
                    bgdfile = new BgdFileEntity();
                    bgdfile.bgdFileName = bgdFileName[i];
                    string str64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(bgdData[i]));
                    // After the Base64 step, + becomes $23 and / becomes ,. while = padding is
                    // left as it is; for example a+b/ becomes a$23b,. in the sent text.
                    str64 = str64.Replace("+", "$23");
                    str64 = str64.Replace("/", ",.");
                    bgdfile.bytes = str64;
                    listbgds.Add(bgdfile);
                }

                uploadbgd.body2 = listbgds;

                rtn = Newtonsoft.Json.JsonConvert.SerializeObject(uploadbgd);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString()); rtn = "";
            }
            return rtn;
        }

        public static bool SaveSuggest(string hgdm, string shxyNo, string phone, string cpName, string suggest)
        {
            try
            {
                string valueBody = GenSaveSuggestPara(hgdm, shxyNo, phone);

                // SuggestUrl is a format string filled in order with the taxpayer number, the
                // URL-encoded encrypted company parameters, cpName, an empty string and the
                // suggestion text. The GET request times out after 5000 ms.
                JObject result = JObject.Parse(HttpHelpers.CreateGetHttpResponse(string.Format(TOAD_SNHelper.SNConvert.SuggestUrl, new object[]
            {
                GlobalsCMBZDAY.TAXPAYER_NO,
                valueBody,
                cpName,
                string.Empty,
                suggest
            }), 5000, "", null).GetResponseStream(Encoding.UTF8));


                // Success means a retcode whose text is 200. A missing retcode makes ToString
                // throw, which ends in the catch and returns false.
                if (result["retcode"].ToString().Equals("200"))
                {
                    return true;
                }
                else 
                {
                    return false; 
                }            
             
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return false;
            }
        }
    
    }
}
