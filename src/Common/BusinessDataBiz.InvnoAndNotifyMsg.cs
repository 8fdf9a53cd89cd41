/*
 * Builds encrypted request envelopes for an entrust upload, the InvNoBgd query and update, and the
 * notify-message query, update and delete, and posts them to the server. Each private Pack method
 * serializes a dictionary of ConfigEntity fields to JSON. It encrypts that JSON with
 * ExtendLogic.EncodeCBCstr under TOAD_FrameworkInfomation.DES_SERIAL_Key and wraps the ciphertext
 * as Data beside a fixed Key and a Tag that differs per operation. Each public method sends the
 * envelope as the single form field Data through the form HttpPost with a 30000 ms timeout and
 * parses the reply into a CompactPostRes. Failures are logged, not thrown: a packer returns an
 * empty string, and a public method returns a fresh CompactPostRes or the reply object as far as
 * it got. The notify update and delete calls read the first entry of the SVMsgInfo list that
 * NotifyMsgQuery fills.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using IXTATIX.Client.Log;
using System.Collections;
using IXTATIX.Client.Common;
using IXTATIX.Client.Sign;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 业务层
    /// </summary>
    public partial class BusinessDataBiz
    {
        /// <summary>
        /// 委托受理上传
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private static string UploadEntrustData(ConfigEntity info)
        {
            // Starts empty so that any failure below ends in an empty string, which the senders in
            // this class treat as nothing to send.
            string postData = "";
            try
            {
                // dicData holds the plain business fields that get encrypted, and dicPostDataTemp
                // is the outer envelope that stays readable. Dictionary.Add throws on a repeated
                // key, so each key may appear only once; such a throw would be caught below and
                // yield an empty string.
                Dictionary<string, string> dicData = new Dictionary<string, string>();
                Dictionary<string, string> dicPostDataTemp = new Dictionary<string, string>();
                dicData.Add("QyId", info.QyId);
                dicData.Add("UserGuid", info.UserGuid);
                dicData.Add("App_Type", info.App_Type);//优化前数据类型标识
                dicData.Add("App_Another_Type", info.App_Another_Type);//填1 优化前数据类型标识
                dicData.Add("App_Version", info.App_Version);
                // The machine field is the configured machine code with the CPU number appended
                // directly, with no separator, so a change in either part changes the value.
                dicData.Add("Machine_code", info.Machine_Code + ExtendLogic.get_CPU_NO());//服务器编号+CPU编号
                dicData.Add("TaxOrg", info.TaxOrg);
                dicData.Add("DzswjigGuid", info.ReqDzswjigGuid);
                dicData.Add("Swjg_Zzjg_Dm", info.Swjg_Zzjg_Dm);//业务数据专用
                dicData.Add("Swjg_Zzjg_Mc", info.Swjg_Zzjg_Mc);//业务数据专用
                dicData.Add("UserGuid_Logout", info.UserGuid_Logout.ToString());
                dicData.Add("GuidDkyzbsZhxx", info.GuidDkyzbsZhxx);
                dicData.Add("ClientType", info.ClientType.ToString());
                dicData.Add("HttpType", info.HttpType);
                dicData.Add("SfDzdj", info.SfDzdj.ToString());
                dicData.Add("SfDwjg", info.SfDwjg.ToString());
                dicData.Add("swjgDm", info.swjgDm);
                dicData.Add("swjgMc", info.swjgMc);
                dicData.Add("LoginName", info.LoginName);
                dicData.Add("SvrMachineCode", info.SvrMacInfo);
                // The boolean goes out as the letter Y or N rather than as true or false.
                dicData.Add("IsOnlineFlag", info.IsOnlineFlag == true ? "Y" : "N");
                dicData.Add("NsrJhlx", info.NsrJhlx);
                dicData.Add("SfNdhzsb", info.SfNdhzsb.ToString());
                dicData.Add("GuidDlr", info.GuidDlr);

                // Serializing gives a flat JSON object of string values, for example
                // {"QyId":"…","UserGuid":"…",…}; a null field serializes as JSON null.
                string json = JsonConvert.SerializeObject(dicData);

                //加密json
                json = ExtendLogic.EncodeCBCstr(json, TOAD_FrameworkInfomation.DES_SERIAL_Key);

                // Key is the same KX0HrYNeb(27632) value in every envelope of this class, and only
                // Tag differs between operations (28394 here, 28422 for the query, 28466 for the
                // update, and so on).
                dicPostDataTemp.Add("Key", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27632));
                dicPostDataTemp.Add("Tag", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28394));//委托受理数据tag
                dicPostDataTemp.Add("Data", json);

                // The envelope is plain JSON of the form {Key, Tag, Data}, and only Data is
                // encrypted.
                postData = JsonConvert.SerializeObject(dicPostDataTemp);
            }
            catch (Exception ex)
            {
                // Any exception, for example a null info, is logged and turned into an empty
                // result instead of reaching the caller.
                Logger.Writer.Error(ex.ToString());
                postData = "";
            }
            return postData;
        }

        /// <summary>
        /// 不更多管理查询
        /// </summary>
        /// <param name="configInfo"></param>
        public static CompactPostRes InvnoNullBgdQuery(ConfigEntity configInfo)
        {
            // This fresh object is returned when packing fails, the reply is empty or an exception
            // occurs before the reply is parsed, so the caller should check HttpStatusCode and not
            // just test for null.
            CompactPostRes res = new CompactPostRes();
            try
            {
                //打包更多管理查询数据
                string data = PackQueryData(configInfo);
                //数据不为空才解析服务器下发的更多管理查询数据
                if (!StringIsNullOrEmpty(data))
                {
                    //数据无需验签特殊处理
                    IDictionary<string, string> result = new Dictionary<string, string>();

                    //把数据放到字典表中
                    result.Add("Data", data);

                    // Posts to the NoSign address, as the notify-message calls do; only
                    // InvnoBgdUpdate posts to QueryAndUpdatePzxxUrl. On any network or server
                    // error HttpPost returns an empty string, which the next check catches.
                    string resp = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxNoSignUrl, result, 30000);

                    if (!StringIsNullOrEmpty(resp))
                    {
                        // The reply is first read as a CompactPostRes envelope whose Data field is
                        // itself a JSON text.
                        res = DeserializeJsonToObject<CompactPostRes>(resp); ;
                        // Only a 200 status leads to the second parse of Data into the InvNoBgd
                        // list. If Data does not parse as that list, the exception is logged and
                        // res is still returned with its status but without InvNoBgdNoList.
                        if (res.HttpStatusCode == 200)
                        {
                            //把返回数据转为list
                            res.InvNoBgdNoList = DeserializeJsonToObject<List<InvNoBgd>>(res.Data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IXTATIX.Client.Log.Logger.Writer.Error(ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// 打包更多管理查询数据
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private static string PackQueryData(ConfigEntity info)
        {
            // Starts empty so that a failed pack reads as nothing to send.
            string queryData = "";
            try
            {
                Dictionary<string, string> dicData = new Dictionary<string, string>();
                Dictionary<string, string> dicPostDataTemp = new Dictionary<string, string>();
                // The query payload holds just QyId and UserGuid and is encrypted the same way as
                // the upload, under Tag KX0HrYNeb(28422).
                dicData.Add("QyId", info.QyId);
                dicData.Add("UserGuid", info.UserGuid);

                string json = JsonConvert.SerializeObject(dicData);

                //加密json
                json = ExtendLogic.EncodeCBCstr(json, TOAD_FrameworkInfomation.DES_SERIAL_Key);

                dicPostDataTemp.Add("Key", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27632));
                dicPostDataTemp.Add("Tag", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28422));
                dicPostDataTemp.Add("Data", json);

                queryData = JsonConvert.SerializeObject(dicPostDataTemp);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                queryData = "";
            }
            return queryData;
        }

        /// <summary>
        /// 更多管理修改
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="invNoBgdList"></param>
        public static CompactPostRes InvnoBgdUpdate(ConfigEntity configInfo, List<InvNoBgd> invNoBgdList)
        {
            // Returned unchanged when packing fails, the reply is empty or an exception occurs.
            CompactPostRes res = new CompactPostRes();
            try
            {
                //打包更多管理修改数据
                string data = PackInvnoBgdUpdateData(configInfo, invNoBgdList);

                //打包更多管理数据返回结果
                if (string.IsNullOrEmpty(data))
                {
                    // Stops without contacting the server when packing failed, and returns the
                    // empty CompactPostRes.
                    return res;
                }

                //数据无需验签特殊处理
                IDictionary<string, string> result = new Dictionary<string, string>();

                //把数据放到字典表中
                result.Add("Data", data);

                // Unlike the query and notify calls, this posts to QueryAndUpdatePzxxUrl.
                string resp = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxUrl, result, 30000);

                if (!string.IsNullOrEmpty(resp))
                {
                    // There is no status check or second parse here, so the caller gets the
                    // envelope exactly as the server sent it.
                    res = DeserializeJsonToObject<CompactPostRes>(resp);
                }
            }
            catch (Exception ex)
            {
                IXTATIX.Client.Log.Logger.Writer.Error(ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// 打包更多管理修改数据
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="invNoBgdList"></param>
        /// <returns></returns>
        private static string PackInvnoBgdUpdateData(ConfigEntity configInfo, List<InvNoBgd> invNoBgdList)
        {
            string queryData = "";
            try
            {
                // The values are typed object, so the list serializes as a JSON array of InvNoBgd
                // objects inside the payload, for example
                // {"QyId":…,"UserGuid":…,"InvNoBgdList":[{…}]}, and not as a quoted string. A null
                // list becomes JSON null.
                Dictionary<string, object> dicData = new Dictionary<string, object>();
                Dictionary<string, string> dicPostDataTemp = new Dictionary<string, string>();
                dicData.Add("QyId", configInfo.QyId);
                dicData.Add("UserGuid", configInfo.UserGuid);
                dicData.Add("InvNoBgdList", invNoBgdList);

                string json = JsonConvert.SerializeObject(dicData);

                //加密json
                json = ExtendLogic.EncodeCBCstr(json, TOAD_FrameworkInfomation.DES_SERIAL_Key);

                dicPostDataTemp.Add("Key", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27632));
                dicPostDataTemp.Add("Tag", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28466));
                dicPostDataTemp.Add("Data", json);

                queryData = JsonConvert.SerializeObject(dicPostDataTemp);
            }
            catch (Exception ex)
            {
                IXTATIX.Client.Log.Logger.Writer.Error(ex.ToString());
                queryData = "";
            }
            return queryData;
        }

        /// <summary>
        /// 消息提醒查询
        /// </summary>
        /// <param name="configInfo">客户端配置信息</param>
        /// <param name="msgId">消息Id</param>
        /// <param name="flag">是否只取一条</param>
        public static CompactPostRes NotifyMsgQuery(ConfigEntity configInfo, string msgId, string flag = "1")
        {
            // Returned unchanged when packing fails, the reply is empty or an exception occurs
            // before the reply is parsed.
            CompactPostRes res = new CompactPostRes();
            try
            {
                //打包消息提醒查询数据 
                string data = PackNotifyMsgQueryData(configInfo, msgId, flag);

                if (!StringIsNullOrEmpty(data))
                {
                    //数据无需验签特殊处理
                    IDictionary<string, string> result = new Dictionary<string, string>();

                    //把数据放到字典表中
                    result.Add("Data", data);

                    // Uses the same NoSign address and 30000 ms timeout as the InvNoBgd query, and
                    // the Tag inside the data tells the two apart.
                    string resp = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxNoSignUrl, result, 30000);

                    if (!StringIsNullOrEmpty(resp))
                    {
                        //把返回数据转换成对象
                        res = DeserializeJsonToObject<CompactPostRes>(resp);

                        // SVMsgInfo is filled only for a 200 reply. For any other status the
                        // caller gets the envelope with SVMsgInfo unset, so it cannot be passed to
                        // NotifyMsgUpdate or NotifyMsgDelete.
                        if (res.HttpStatusCode == 200)
                        {
                            // Four literal substitutions are applied to Data in this order before
                            // parsing, each working on the output of the previous one; the first
                            // and the last map to the same replacement, KX0HrYNeb(3058). Changing
                            // the order can change the result where the texts overlap. A null Data
                            // throws here and is logged, and res is returned without SVMsgInfo.
                            res.Data = res.Data
                                .Replace(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(15000), vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(3058))
                                .Replace(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(15008), vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(15016))
                                .Replace(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(15022), vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(15030))
                                .Replace(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28506), vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(3058));

                            //把返回数据转为list
                            res.SVMsgInfo = DeserializeJsonToObject<List<SVMsgInfo>>(res.Data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// 打包消息提醒查询数据 
        /// </summary>
        /// <param name="info"></param>
        /// <param name="msgId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        private static string PackNotifyMsgQueryData(ConfigEntity info, string msgId, string flag)
        {
            string queryData = "";
            try
            {
                Dictionary<string, string> dicData = new Dictionary<string, string>();
                Dictionary<string, string> dicPostDataTemp = new Dictionary<string, string>();
                // The inner payload has its own Key entry set to an empty string, separate from
                // the envelope Key added below; a null msgId serializes as JSON null.
                dicData.Add("Key", string.Empty);
                dicData.Add("MsgId", msgId); //消息Id
                dicData.Add("QyId", info.QyId);
                dicData.Add("UserGuid", info.UserGuid);
                // Every message query also carries one more fixed key/value pair, both produced by
                // KX0HrYNeb.
                dicData.Add(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28542), vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28558));
                // SerializeJsonToString wraps JsonConvert.SerializeObject, so the output has the
                // same form as the other packers'.
                string json = SerializeJsonToString(dicData);

                //加密json
                json = ExtendLogic.EncodeCBCstr(json, TOAD_FrameworkInfomation.DES_SERIAL_Key);

                dicPostDataTemp.Add("Key", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27632));
                dicPostDataTemp.Add("Tag", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28578));
                dicPostDataTemp.Add("Data", json);

                queryData = SerializeJsonToString(dicPostDataTemp);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                queryData = "";
            }
            return queryData;
        }

        /// <summary>
        /// 消息提醒修改
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="info"></param>
        public static CompactPostRes NotifyMsgUpdate(ConfigEntity configInfo, CompactPostRes info, string reason = "", string errMsg = "")
        {
            // info must hold at least one SVMsgInfo entry, as NotifyMsgQuery sets it. With a null
            // or empty list the packer throws, logs and returns an empty string, so nothing is
            // sent and this fresh object is returned.
            CompactPostRes res = new CompactPostRes();
            try
            {
                //打包数据
                string data = PackNotifyMsgUpdateData(configInfo, info, reason, errMsg);

                //判断数据如果不为空进行网络发送数据
                if (!StringIsNullOrEmpty(data))
                {
                    //数据无需验签特殊处理
                    IDictionary<string, string> result = new Dictionary<string, string>();

                    //把数据放到字典表中
                    result.Add("Data", data);

                    // The reply is parsed into the envelope only; there is no status check or
                    // second parse of Data.
                    string resp = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxNoSignUrl, result, 30000);

                    //判断网络数据返回结果不为空
                    if (!StringIsNullOrEmpty(resp))
                    {
                        //把返回数据转换成对象
                        res = DeserializeJsonToObject<CompactPostRes>(resp);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return res;
        }

        /// <summary>
        /// 打包消息提醒修改查询数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="res"></param>
        /// <param name="reason"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private static string PackNotifyMsgUpdateData(ConfigEntity info, CompactPostRes res, string reason, string errMsg)
        {
            string queryData = "";
            try
            {
                // The payload nests JSON three levels deep. dicDataTemp is serialized to a string
                // stored as MsgData, that dictionary is serialized to a string stored as MsgDatas,
                // and the whole is serialized again, so MsgDatas reaches the server as a JSON text
                // that holds an escaped JSON text.
                Dictionary<string, object> dicData = new Dictionary<string, object>();
                Dictionary<string, string> dicPostDataTemp = new Dictionary<string, string>();
                dicData.Add(vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28516), vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27242));//更新指定ID消息
                dicData.Add("UserGuid", info.UserGuid);
                dicData.Add("QyId", info.QyId);

                Dictionary<string, object> dicDataTemp = new Dictionary<string, object>();
                // Only the first message of res.SVMsgInfo is written back, and any further entries
                // are ignored. The object-typed dictionary keeps each field in its own JSON type
                // instead of turning it into text.
                dicDataTemp.Add("Guid",  (res.SVMsgInfo[0].Guid)); //消息Guid主键
                dicDataTemp.Add("MsgStatus",  (res.SVMsgInfo[0].MsgStatus)); //0未发送,1 已发送
                dicDataTemp.Add("MsgType",  (res.SVMsgInfo[0].MsgType)); //0常规提醒,1高级提醒
                dicDataTemp.Add("MsgSubType",  (res.SVMsgInfo[0].MsgSubType)); //消息子类型定义
                dicDataTemp.Add("MsgFlag",  (res.SVMsgInfo[0].MsgFlag)); //消息状态标记
                dicDataTemp.Add("MsgDesc",  (res.SVMsgInfo[0].MsgDesc)); //消息描述
                dicDataTemp.Add("IsDelete",  (res.SVMsgInfo[0].IsDelete)); //是否删除
                // reason and errMsg default to empty strings, so a plain status update still sends
                // both keys.
                dicDataTemp.Add("FailureReason", reason);  //失败原因
                dicDataTemp.Add("ErrorMsg", errMsg);  //失败原因详细

                Dictionary<string, object> msgDatas = new Dictionary<string, object>();
                // Updates send MsgInfo as an empty string, while the delete packer puts the
                // message Guid under MsgInfo.
                msgDatas.Add("MsgInfo", string.Empty);
                msgDatas.Add("MsgData", SerializeJsonToString(dicDataTemp));
                dicData.Add("MsgDatas", SerializeJsonToString(msgDatas));
                string json = SerializeJsonToString(dicData);

                //加密json
                json = ExtendLogic.EncodeCBCstr(json, TOAD_FrameworkInfomation.DES_SERIAL_Key);

                dicPostDataTemp.Add("Key", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27632));
                dicPostDataTemp.Add("Tag", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28800));
                dicPostDataTemp.Add("Data", json);

                queryData = SerializeJsonToString(dicPostDataTemp);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                queryData = "";
            }
            return queryData;
        }

        /// <summary>
        /// 消息提醒删除
        /// </summary>
        /// <param name="configInfo"></param>
        /// <param name="info"></param>
        public static CompactPostRes NotifyMsgDelete(ConfigEntity configInfo, CompactPostRes info)
        {
            // Returned unchanged when packing fails, the reply is empty or an exception occurs;
            // like the update, this needs at least one SVMsgInfo entry in info.
            CompactPostRes res = new CompactPostRes();
            try
            {
                //打包数据
                string data = PackNotifyMsgDeleteData(configInfo, info);

                //判断数据如果不为空进行网络发送数据
                if (!StringIsNullOrEmpty(data))
                {
                    //数据无需验签特殊处理
                    IDictionary<string, string> result = new Dictionary<string, string>();

                    //把数据放到字典表中
                    result.Add("Data", data);

                    // The reply is parsed into the envelope with no status check.
                    string resp = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxNoSignUrl, result, 30000);

                    //判断网络数据返回结果不为空
                    if (!StringIsNullOrEmpty(resp))
                    {
                        //把返回数据转换成对象
                        res = DeserializeJsonToObject<CompactPostRes>(resp);
                    }
                }
            }
            catch (Exception ex)
            {
                IXTATIX.Client.Log.Logger.Writer.Error(ex.ToString());
            }
            return res;
        }
        /// <summary>
        /// 打包消息提醒删除查询数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private static string PackNotifyMsgDeleteData(ConfigEntity info, CompactPostRes res)
        {
            string queryData = "";
            try
            {
                Dictionary<string, object> dicData = new Dictionary<string, object>();
                Dictionary<string, string> dicPostDataTemp = new Dictionary<string, string>();
                // The delete payload is only the first message's Guid under MsgInfo, with no QyId
                // or UserGuid, encrypted under Tag KX0HrYNeb(28838).
                dicData.Add("MsgInfo", res.SVMsgInfo[0].Guid);
                string json = SerializeJsonToString(dicData);

                //加密json
                json = ExtendLogic.EncodeCBCstr(json, TOAD_FrameworkInfomation.DES_SERIAL_Key);

                dicPostDataTemp.Add("Key", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(27632));
                dicPostDataTemp.Add("Tag", vJiGl01UUJfXfNWas3.DyyVDbaRvM1YfIq9il.KX0HrYNeb(28838));
                dicPostDataTemp.Add("Data", json);

                queryData = SerializeJsonToString(dicPostDataTemp);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                queryData = "";
            }
            return queryData;
        }
    }
}
