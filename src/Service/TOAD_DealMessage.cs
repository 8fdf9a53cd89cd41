/*
 * Converts between encrypted incoming messages and outgoing JSON reply text. UnpackMessage
 * decrypts a string with the shared crypt key, parses it, and deserializes its msg_body into a
 * TOAD_MessageEntity. The other public methods take such an entity, or an EnterpriseInfoEntity,
 * and build a reply map. HashMap2StringFormat turns each map into JSON and embeds inner maps it
 * has already built as nested objects. Each public method catches any exception, logs it, and
 * returns null or an empty string instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using IXTATIX.Client.Log;
using IXTATIX.Client.Sign;

namespace IXTATIX.Client.Service
{
    /// <summary>
    /// 处理消息
    /// </summary>
    public class TOAD_DealMessage
    {

        /// <summary>
        /// 解析消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TOAD_MessageEntity UnpackMessage(string msg)
        {
            // This entity is never returned: the result is either the deserialized value or null
            // from the catch.
            TOAD_MessageEntity message = new TOAD_MessageEntity();
            try
            {
                //解密
                msg = ExtendLogic.DecodeCBCstr(msg, TOAD_FrameworkInfomation.Crypt_Key);

                // The decrypted text must be a JSON object with a msg_body property. If msg_body
                // is missing, the indexer yields null, ToString then throws, and the method
                // returns null.
                JObject _jObject = JObject.Parse(msg);
                message = JsonConvert.DeserializeObject<TOAD_MessageEntity>(_jObject["msg_body"].ToString());

            }
            catch (Exception ex)
            {
                // If decryption succeeded, msg already holds the decrypted text, so that text is
                // logged, not the input.
                Logger.Writer.Error("交户解析消息失败" + msg + "-" + ex.ToString());
                return null;
            }
            return message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string JQFinish(TOAD_MessageEntity message, string result)
        {
            try
            {
                // This inner map becomes msg_body. Its serialized form starts with '{' and is
                // valid JSON, so the outer call embeds it unquoted as an object.
                Dictionary<string, string> paramDict = new Dictionary<string, string>();

                paramDict.Add("cpcode", message.cpcode);
                paramDict.Add("key", message.key);
                // An empty or null md5List serializes to an empty string, which the outer map then
                // writes as the quoted value "". A null cpcode or key makes serialization throw,
                // and the method returns an empty string.
                paramDict.Add("md5_list", HashMap2StringFormat(message.md5List));

                // Braces in err_msg are replaced with angle brackets, so the text cannot start
                // with '{' and be embedded raw. For example, 'a{b}' becomes 'a<b>'.
                var dict = new Dictionary<string, string>{
                            { "command",  message.command },
                            { "result", result },
                            { "err_msg", string.IsNullOrEmpty(message.msg) ? string.Empty : message.msg.Replace("{", "<").Replace("}", ">") },
                            { "msg_body", HashMap2StringFormat(paramDict)},
                        };

                return HashMap2StringFormat(dict);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error("交户生产消息失败" + ex.ToString());
                return string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BGDDownloadNotify(TOAD_MessageEntity message, TOAD_RemoteResult result)
        {
            try
            {
                // result is the enum's numeric value as text; for a member with value 2 it is "2",
                // which is written quoted.
                var dict = new Dictionary<string, string>{
                            { "command",  message.command },
                            { "cpcode",   message.cpcode },
                            { "result", ((int)result).ToString() },
                            { "err_msg", string.IsNullOrEmpty(message.msg) ? string.Empty : message.msg.Replace("{", "<").Replace("}", ">") }
                        };

                return HashMap2StringFormat(dict);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error("智能交户软件--交户上传报告单消息失败" + ex.ToString());
                return string.Empty;
            }
        }


        /// <summary>
        /// Builds one JSON object from the map in its enumeration order, and appends keys without
        /// escaping. A null or empty map returns an empty string, not "{}".
        /// </summary>
        private static string HashMap2StringFormat(Dictionary<string, string> map)
        {


            StringBuilder sb = new StringBuilder();
            if (map != null && map.Count > 0)
            {
                sb.Append("{");
                // For example, command=x and result=0 produce {"command":"x","result":"0"}.
                foreach (var entry in map)
                {
                    sb.Append("\"");
                    sb.Append(entry.Key);
                    sb.Append("\":");
                    // A value that is whole JSON starting with "{" or "[" is written raw as nested
                    // JSON, such as an inner map built by this method. Any other value is wrapped
                    // in quotes and escaped as a JSON string. A null value throws here.
                    bool nested = (entry.Value.StartsWith("{") || entry.Value.StartsWith("[")) && BizFunction.IsJson(entry.Value);
                    if (!nested)
                    {
                        sb.Append("\"");
                    }
                    sb.Append(nested ? entry.Value : System.Web.HttpUtility.JavaScriptStringEncode(entry.Value));
                    if (!nested)
                    {
                        sb.Append("\"");
                    }
                    sb.Append(",");
                }
                // Removes the comma after the last entry; the Count > 0 check guarantees that at
                // least one entry was written.
                sb.Length -= 1;
                sb.Append("}");
            }
            return sb.ToString();
        }


        /// <summary>
        /// 获取设备状态 
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DeviceStateCheckFinish(TOAD_MessageEntity message)
        {
            try
            {
                // Here result is message.code passed through as text. A null code throws during
                // serialization, and the method returns an empty string.
                var dict = new Dictionary<string, string>{
                            { "command",  message.command },
                            { "result",    message.code },
                            { "err_msg", string.IsNullOrEmpty(message.msg) ? string.Empty : message.msg.Replace("{", "<").Replace("}", ">") }
                        };
                return HashMap2StringFormat(dict);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error("智能交户软件--交户上传设备返回消息失败" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// 创建税控盘数据文件
        /// </summary>
        /// <param name="message"></param>
        /// <param name="result"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string CreateSKPDataJson(EnterpriseInfoEntity message, string result, string code)
        {
            Dictionary<string, string> msg_mapBody = null;     //原文Map
            string outJson = string.Empty;
            try
            {
                // Only code "0" builds a body. Any other code, including null, takes the else
                // branch, where code becomes result and the result argument becomes err_msg.
                if (code == "0")
                {
                    // If any of these enterprise properties is null, serialization throws and the
                    // method returns an empty string.
                    msg_mapBody = new Dictionary<string, string>{
                                            { "skp_jbxx_nsrmc",   message.EnterpriseName },
                                            { "skp_jbxx_tyshxym", message.SocialCreditCode },
                                            { "skp_jbxx_nsrdzdah_swjg_dm", message.AreaCode },
                                            { "skp_jbxx_nsr_djzclx_dm",    message.AreaName }
                                    };


                    // The success reply fixes result to "0" and uses a constant err_msg; the
                    // result parameter is not used on this path.
                    outJson = HashMap2StringFormat(new Dictionary<string, string>{
                                { "result", "0"},
                                { "err_msg", "调用税控服务成功"},
                                { "msg_body", HashMap2StringFormat(msg_mapBody)},
                                });

                }
                else
                {


                    outJson = HashMap2StringFormat(new Dictionary<string, string>{
                                { "result", code},
                                { "err_msg", result },
                                });

                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error("智能交户软件--获取税控盘返回消息失败" + ex.ToString());
                outJson = string.Empty;
            }
            return outJson;
        }

    }
}
