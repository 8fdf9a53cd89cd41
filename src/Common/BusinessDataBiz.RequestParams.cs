/*
 * Small helpers shared by the other parts of BusinessDataBiz: server addresses, a machine hash
 * based on the MAC address, JSON and query-string builders, URL encoding, null checks, and reading
 * of a cloud backup result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using IXTATIX.Client.Log;
using IXTATIX.Client.Sign;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 业务层：请求参数的组装与接口地址
    /// </summary>
    public partial class BusinessDataBiz
    {
        /// <summary>
        /// 企业端配置查询、修改的接口URL
        /// </summary>
        public static string Hx
        {
            // Resolved through TOAD_FrameworkInfomation.ServerUrl on every read, with nothing
            // cached here.
            get { return TOAD_FrameworkInfomation.ServerUrl("Hx"); }
        }

        /// <summary>
        /// 发送短信验证码的接口URL
        /// </summary>
        private static string GetMonitor()
        {
            return TOAD_FrameworkInfomation.SendMessageUrl;
        }

        /// <summary>
        /// 本机标识：网卡地址的MD5
        /// </summary>
        private static string GetMD5()
        {
            // Hashes the MAC address read by BizFunction.GetMacByNetworkInterface, so the value
            // stays the same on one machine as long as that interface reports the same address.
            return BizFunction.StringToMD5Hash(BizFunction.GetMacByNetworkInterface(), 0);
        }

        /// <summary>
        /// 发送验证码的请求：{data:{phone, md5}, cpId}
        /// </summary>
        private static string GetSendYZMString(string phone, string md5)
        {
            // The inner dictionary is serialized first and stored as a string, so data arrives as
            // escaped JSON inside the outer JSON, for example
            // {"data":"{\"phone\":\"…\",\"md5\":\"…\"}","cpId":"…"}.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("phone", phone);
            dic.Add("md5", md5);
            Dictionary<string, string> dicRes = new Dictionary<string, string>();
            dicRes.Add("data", GenDataEntity(dic));
            dicRes.Add("cpId", TOAD_FrameworkInfomation.CpId);
            return GenDataEntity(dicRes);
        }

        /// <summary>
        /// 意见反馈的企业参数：加密的 {hgdm, shxyNo, phone, cpId}
        /// </summary>
        private static string GenSaveSuggestPara(string hgdm, string shxyNo, string phone)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("hgdm", hgdm);
            dic.Add("shxyNo", shxyNo);
            dic.Add("phone", phone);
            dic.Add("cpId", TOAD_FrameworkInfomation.CpId);
            // Encrypted with DES_YZM_Key, not the DES_SERIAL_Key the message packers use, and then
            // URL-encoded so that the ciphertext can be placed in a query string.
            return HttpUtility.UrlEncode(ExtendLogic.EncodeCBCstr(GenDataEntity(dic), TOAD_FrameworkInfomation.DES_YZM_Key));
        }

        /// <summary>
        /// 参数表序列化为 JSON
        /// </summary>
        private static string GenDataEntity(Dictionary<string, string> dic)
        {
            return JsonConvert.SerializeObject(dic);
        }

        /// <summary>
        /// 参数表拼为 key=value&amp;key=value
        /// </summary>
        private static string BuildSigPostParam(Dictionary<string, string> dic)
        {
            // Keys and values are joined without any encoding, so {a:1, b:2} gives a=1&b=2 and an
            // empty dictionary gives an empty string.
            return string.Join("&", dic.Select(x => x.Key + "=" + x.Value).ToArray());
        }

        private static string urlEncode(string str, Encoding encoding)
        {
            return HttpUtility.UrlEncode(str, encoding);
        }

        private static bool StringIsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        private static string SerializeJsonToString<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 序列化为JSON字符串（同 JsonToString）
        /// </summary>
        public static string JsonSerialize<T>(T t)
        {
            return JsonToString(t);
        }

        /// <summary>
        /// 云备份结果：Item1 为备份返回码，Item2 为备份成功后的下一步骤号；返回下一步骤，失败时为返回码
        /// </summary>
        private static int ThreadEntrance(Tuple<int, string> backupResult)
        {
            // A nonzero Item1 is logged and returned as it is, so (5, "3") returns 5 while (0,
            // "3") returns 3.
            if (backupResult.Item1 != 0)
            {
                Logger.Writer.Error("云备份失败：" + backupResult.Item1);
                return backupResult.Item1;
            }
            Logger.Writer.Info("云备份成功");
            // Item2 is parsed only on success, and there it must be an integer text or int.Parse
            // throws to the caller.
            return int.Parse(backupResult.Item2);
        }
    }
}
