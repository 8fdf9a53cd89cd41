/*
 * Builds JSON request envelopes (SERVICE holding HEAD and BODY), encrypts them with a CBC key,
 * sends them through the SOAP client's CktsQyFw call and decrypts the reply. An upload first calls
 * GET_TRAN_TOKEN to get a transaction token, then sends a second envelope that carries that token
 * and the caller's Expand. The constructor sets up the static client and its SOAP header. BGD_UP
 * stores Cpcode before requesting the token, because GET_TRAN_TOKEN reads it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Xml.Serialization;
using IXTATIX.Client.Common;
using IXTATIX.Client.WebReference;
using IXTATIX.Client.Service;
using IXTATIX.Client.ServiceReferenceInfo;

namespace IXTATIX.Client.Service
{
    public class BgdUpWebService
    {
        /// <summary>
        /// The client field is static and is reassigned by every constructor call, so creating
        /// another instance replaces the client that all instances use.
        /// </summary>
        public static readonly BgdUpWebService Instance = new BgdUpWebService();

        public static YcsbWebServiceService client;
        //渠道编号
        private String ChannelId = "";
        /// <summary>
        /// Empty until BGD_UP sets it from the caller's Expand; GET_TRAN_TOKEN copies it into the
        /// token request.
        /// </summary>
        private String Cpcode = "";

        private Action<string, LogLevel, bool> UpdateStateMthd;

        //证书的软件特征码
        private string SWCode = "";

        //报文加解密密钥
        private static string CbcKey { get { return TOAD_FrameworkInfomation.ReadKey("CbcKey", "CBC_KEY_PLACEHOLDER"); } }

        public BgdUpWebService()
        { 
            // Reads the endpoint from the INI file; if the value is missing or empty, the fixed
            // default below is used instead.
            string endpointAddress = new IniFile().IniReadValue("YCSB", "SERVICE_PATH", TOAD_FrameworkInfomation.IniFilePath);
            if (string.IsNullOrEmpty(endpointAddress))
            {
                endpointAddress = "https://qyzx.chinatax.gov.cn/way/ycsb";
            }
            client = new YcsbWebServiceService(endpointAddress);
            #region 设置soap头

            // The header is attached to the client before any call, so it is sent with every
            // request; the "impl" prefix is registered for its XML serialization.
            RequestSOAPHeader header = new RequestSOAPHeader();
            header.Namespaces.Add("impl", "http://impl.service.bgd.com");
            header.YHM = "YHM_PLACEHOLDER";
            header.MM = "2.0.2";
            SWCode = TOAD_FrameworkInfomation.BGD_Up_SwCode;
            ChannelId = "CHANNEL_ID_PLACEHOLDER";
          
            client.RequestSOAPHeader = header;

            #endregion
        }

        /// <summary>
        /// 加密请求报文并调用服务，返回解密后的响应
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        string InvokeService(string request)
        {
            // The request is encrypted and the reply decrypted with the same key, which the CbcKey
            // property reads again on each call.
            request = BizFunction.EncodeCBCstr(request, CbcKey);
            return BizFunction.DecodeCBCstr(client.CktsQyFw(request), CbcKey);
        }

        /// <summary>
        /// 获取交易Token
        /// </summary>
        /// <returns></returns>
       public String GET_TRAN_TOKEN()
        {
            string resp = "";
            string tran_token = "";
            //构造HEAD
            Head head = new Head()
            {
                CHANNEL_ID = this.ChannelId,
                TRAN_ID = "EG010001",//常量  
                TRAN_SWCODE = this.SWCode,
                TRAN_TOKEN = "",
                TRAN_SEQ = Guid.NewGuid().ToString("N"),//流水号
                TRAN_DATE = DateTime.Now.ToString("yyyyMMddHHmmssfff"), //时间
                RTN_STATUS_INFO = new RtnStatusInfo() { RTN_CODE = "", RTN_MSG = "", },
                RTN_DATA_INFO = new RtnDataInfo() { PAGE_NUM = "", PAGE_TOTAL_NUM = "", }

            };
            // Carries the Cpcode stored by BGD_UP, so the token is requested for the same code
            // that is later uploaded.
            Expand expand = new Expand()
            {
                CPCODE = Cpcode
            };
            head.EXPAND = expand;
            Body body=new Body();
            //生成SERVICE
            ServiceBody serviceBody = new ServiceBody()
            {
                HEAD = head,
                BODY=body,
            };
            ServiceEntity entity = new ServiceEntity()
            {
                SERVICE = serviceBody
            };
            //调用services获取Token
            resp = InvokeService(JsonConvert.SerializeObject(entity));
            // The reply is unwrapped one level at a time: SERVICE, then HEAD, then
            // RTN_STATUS_INFO. If any of these keys is missing, the indexer yields null and
            // ToString throws.
            JObject json = JObject.Parse(resp);
            json = JObject.Parse(json["SERVICE"].ToString());
            // "00000" is the only status treated as success; any other code takes the else branch.
            RtnStatusInfo status = JsonConvert.DeserializeObject<RtnStatusInfo>(JObject.Parse(json["HEAD"].ToString())["RTN_STATUS_INFO"].ToString());
            //操作成功返回
            if (status.RTN_CODE == "00000")
            {
                json = JObject.Parse(json["BODY"].ToString());
                JArray tokenInfo = JArray.Parse(json["tokenInfo"].ToString());
                // An empty tokenInfo array leaves tran_token empty, and BGD_UP then returns null.
                if (tokenInfo.Count > 0)
                {
                    json = JObject.Parse(tokenInfo[0].ToString());
                    tran_token = json["TRAN_TOKEN"].ToString();
                }
            }
            else 
            {
                //失败时返回服务端响应
                tran_token = resp;
            }

            // Holds the token on success, the whole decrypted reply on a non-success status, or an
            // empty string.
            return tran_token;
        }

        /// <summary>
        /// 上传接口
        /// </summary>
        /// <param name="expand"></param>
        /// <returns></returns>
        public JObject BGD_UP(Expand expand)
        {
            string tranToken = "";
            Cpcode = expand.CPCODE;

            //获取交易token
            tranToken = this.GET_TRAN_TOKEN();
            // An empty result means the token request succeeded but returned no token.
            if (string.IsNullOrEmpty(tranToken))
            {
                return null;
            }
            //获取token失败，直接返回服务端响应
            if (tranToken.Contains("SERVICE"))
            {
                // A non-success token reply is returned to the caller parsed but otherwise
                // unchanged.
                return JObject.Parse(tranToken);
            }

            //构造HEAD
            Head head = new Head()
            {
                CHANNEL_ID = this.ChannelId,
                TRAN_ID = "EG009951",//常量
                TRAN_SWCODE = this.SWCode,
                TRAN_TOKEN = tranToken,
                TRAN_SEQ = Guid.NewGuid().ToString("N"),//流水号
                TRAN_DATE = DateTime.Now.ToString("yyyyMMddHHmmssfff"), //时间
                RTN_STATUS_INFO = new RtnStatusInfo() { RTN_CODE = "", RTN_MSG = "", },
                RTN_DATA_INFO = new RtnDataInfo() { PAGE_NUM = "", PAGE_TOTAL_NUM = "", }

            };

            //构造端响应扩展域
            head.EXPAND = expand;

            //生成SERVICE
            ServiceBody serviceBody = new ServiceBody()
            {
                HEAD = head,
                BODY = new Body()
            };
            // The reply is parsed and returned without checking its status, so the caller must
            // read SERVICE.HEAD.RTN_STATUS_INFO itself.
            ServiceEntity entity = new ServiceEntity()
            {
                SERVICE = serviceBody
            };

            // InvokeService encrypts the JSON payload before sending.
            string requestJson = JsonConvert.SerializeObject(entity);
            //调用webservice
            return JObject.Parse(InvokeService(requestJson));
        }

    }
}
