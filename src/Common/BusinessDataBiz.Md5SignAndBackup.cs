/*
 * Builds encrypted request envelopes for a main server and posts them: a message deletion, a query
 * of signed file entries and an update of one entry. It also backs up the local database, hands
 * off to a background cloud upload, and has small helpers for temp folders, an online-area list
 * and a renewal URL. Each public network method asks a private builder for a payload, sends it as
 * the single form field "0000" with a 30-second timeout, and deserializes the reply into
 * CompactPostRes. Errors are logged and swallowed, so callers get an empty CompactPostRes, an
 * empty string or null rather than an exception. SilentBackUp sets shared TOAD_FrameworkInfomation
 * paths before DB_To_Backup reads them, and only a status still at 0 leads to AutoUpLoadData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace IXTATIX.Client.Common
{
    public partial class BusinessDataBiz
    {
        /// <summary>
        /// 通用网络接口：
        /// 通知主服务器删除短信验证消息内容
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CompactPostRes NotifyMsgDeleteOnMain(ConfigEntity configInfo, CompactPostRes info)
        {
            IDictionary<string, string> param = null;
            string res = null;
            // Starts as an empty object so the caller gets a non-null result even when building,
            // posting or parsing fails or the reply is empty.
            CompactPostRes result = new CompactPostRes();
            try
            {
                //发送请求
                var request = PostData(configInfo, info);
                // The builder returns "" when it hits an exception, so an empty request means
                // nothing is posted and the empty result is returned.
                if (!request.IsNullOrEmpty())
                {
                    param = new Dictionary<string, string>();
                    param.Add("0000", request);
                    res = HttpPost(Helper.Connection.GetUrl(), param, 30000);
                    if (!res.IsNullOrEmpty())
                    {
                        result = DeserializeJsonToObject<CompactPostRes>(res);
                    }
                }
            }
            catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); }
            return result;
        }

        /// <summary>
        /// Reads only the first SVMsgInfo element; an empty list throws inside the try, which
        /// yields "" and makes NotifyMsgDeleteOnMain skip the post.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string PostData(ConfigEntity info, CompactPostRes res)
        {
            string result = "";
            try
            {
                Dictionary<string, object> jsonData = new Dictionary<string, object>();
                Dictionary<string, string> configData = new Dictionary<string, string>();
                jsonData.Add("code", info.ToStr());
                List<string> id = new List<string>();
                // "ids" is sent as a one-element list even though it holds a single id.
                id.Add(res.SVMsgInfo[0].svmsgid);
                jsonData.Add("ids", id);
                jsonData.Add("sj", res.SVMsgInfo[0].fssj);
                string jsonStr = jsonData.JsonHelperSerializeObject();
                // The inner JSON is encrypted with Helper.Encrypt.GetKey(), then wrapped under key
                // "1" next to plain "datatype" and "gj" fields.
                jsonStr = jsonStr.Encrypt(Helper.Encrypt.GetKey());
                configData.Add("datatype", "1"); //加密格式
                // Each builder sends a different "gj" value: 1 here, 2 in QueryData and 3 in
                // PostDataMsg.
                configData.Add("gj", "1");
                configData.Add("1", jsonStr);
                result = configData.JsonHelperSerializeObject();
            }
            catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); result = ""; }
            return result;
        }

        /// <summary>
        /// 查询主服务器更新消息内容
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CompactPostRes Md5SignListQuery(ConfigEntity configInfo)
        {
            IDictionary<string, string> param = null;
            string res = null;
            CompactPostRes result = new CompactPostRes();
            try
            {
                //发送请求
                var request = QueryData(configInfo);
                if (!request.IsNullOrEmpty())
                {
                    param = new Dictionary<string, string>();
                    param.Add("0000", request);
                    res = HttpPost(Helper.Connection.GetUrl(), param, 30000);

                    if (!res.IsNullOrEmpty())
                    {
                        result = DeserializeJsonToObject<CompactPostRes>(res);
                        // Only a returncode of 200 leads to the token rewrite and list parse; any
                        // other code returns the response as deserialized. A null JQRw_data throws
                        // in Replace, is logged, and still returns the already deserialized
                        // result.
                        if (result.returncode == 200)
                        {
                            // Both {JQ_OLD_A} and {JQ_OLD_D} become {JQ_NEW_R}, so after this step
                            // the two can no longer be told apart when JQDataInfo is parsed.
                            result.JQRw_data = result.JQRw_data.Replace("{JQ_OLD_A}", "{JQ_NEW_R}").Replace("{JQ_OLD_B}", "{JQ_NEW_B}").Replace("{JQ_OLD_C}", "{JQ_NEW_C}").Replace("{JQ_OLD_D}", "{JQ_NEW_R}");
                            result.JQDataInfo = DeserializeJsonToObject<List<JQDataInfo>>(result.JQRw_data);
                        }
                    }
                }
            }
            catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryData(ConfigEntity info)
        {
            string result = "";
            try
            {
                Dictionary<string, string> jsonData0 = new Dictionary<string, string>();
                Dictionary<string, string> jsonData = new Dictionary<string, string>();
                // Every filter field is sent empty except "code" and "qylx", which are taken from
                // the config.
                jsonData0.Add("xhfist", string.Empty);
                jsonData0.Add("xhlast", string.Empty);
                jsonData0.Add("code", info.ToStr());
                jsonData0.Add("qylx", Common.ReadQyLxCode(info.ToStr()));
                jsonData0.Add("isrt", string.Empty);
                jsonData0.Add("sj", string.Empty);
                jsonData0.Add("dwdm", string.Empty);
                jsonData0.Add("nsrdjno", string.Empty);
                string jsonStr = jsonData0.JsonHelperSerializeObject();
                jsonStr = jsonStr.Encrypt(Helper.Encrypt.GetKey());
                jsonData.Add("datatype", "1"); //加密格式
                jsonData.Add("gj", "2");
                jsonData.Add("1", jsonStr);
                result = jsonData.JsonHelperSerializeObject();
            }
            catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); result = ""; }
            return result;
        }
        /// <summary>
        /// 通知主服务器更新消息内容
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CompactPostRes Md5SignListUpdate(ConfigEntity configInfo, JQDataInfo info)
        {
            IDictionary<string, string> param = null;
            string res = null;
            CompactPostRes result = new CompactPostRes();
            try
            {
                //发送请求
                var request = PostDataMsg(configInfo, info);
                if (!request.IsNullOrEmpty())
                {
                    param = new Dictionary<string, string>();
                    param.Add("0000", request);
                    res = HttpPost(Helper.Connection.GetUrl(), param, 30000);
                    if (!res.IsNullOrEmpty())
                    {
                        result = DeserializeJsonToObject<CompactPostRes>(res);
                    }
                }
            }
            catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string PostDataMsg(ConfigEntity info, JQDataInfo res)
        {
            string result = "";
            try
            {
                Dictionary<string, object> jsonData = new Dictionary<string, object>();
                Dictionary<string, string> configData = new Dictionary<string, string>();
                // "xhfist" is fixed at "20" and "zt" at "1". The entry's path, fileName, version,
                // type and md5Sign travel in the other fields.
                jsonData.Add("xhfist", "20");
                jsonData.Add("xhlast", res.path);
                jsonData.Add("qylx", Common.ReadQyLxCode(info.ToStr()));              //企业类型
                jsonData.Add("code", info.ToStr());
                jsonData.Add("zt", "1");
                jsonData.Add("isrt", res.fileName);
                jsonData.Add("sj", res.version);
                jsonData.Add("dwdm", res.type);
                jsonData.Add("md5", res.md5Sign);
                string jsonStr = jsonData.JsonHelperSerializeObject();
                jsonStr = jsonStr.Encrypt(Helper.Encrypt.GetKey());
                configData.Add("datatype", "1"); //加密格式
                configData.Add("gj", "3");
                configData.Add("1", jsonStr);
                result = configData.JsonHelperSerializeObject();
            }
            catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); result = ""; }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetOnlineAreas()
        {
            try
            {
                List<string> AreasList = new List<string>();
                // A GET with a 5000 ms timeout that expects a JSON array. Each element's ToString
                // text becomes one list entry.
                JArray ja = JArray.Parse(HttpHelpers.GetResponseString(HttpHelpers.CreateGetHttpResponse("http://" + TOAD_FrameworkInfomation.URL_WEB_SERVER + "/orginfo/orgonline", 5000, "", null), Encoding.UTF8));
                if (ja != null)
                {
                    foreach (var item in ja)
                    {
                        AreasList.Add(item.ToString());
                    }
                }
                // An empty array gives an empty list, while a network or parse error is logged and
                // returns null, so callers must handle both.
                return AreasList;
            }
            catch (Exception e) { IXTATIX.Client.Log.Logger.Writer.Error(e.Message); return null; }
        }

        /// <summary>
        /// 退免税业务  查询是否需要下载报关单证清单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDownloadBgd()
        {
            // The configuration is reloaded on each call before CfgEntity is read.
            ConfigurationInfo.LoadConfiguration();
            // Returns false when Pub.IsAreaNameSZ matches the configured area name and the company
            // flag derived from Code, and true otherwise.
            if (Pub.IsAreaNameSZ(ConfigurationInfo.CfgEntity.AreaName, Pub.GetComFlag(ConfigurationInfo.CfgEntity.Code).ToString()))
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetXufeiUrl(ConfigEntity config)
        {
            // The year comes from the current clock, and accNo is read from section "nsrInfo" of
            // the ini file and decrypted with TOAD_FrameworkInfomation.KEY. The whole dictionary
            // is then serialized and encrypted with MHttpHelper.Key.V3.
            var paramsJson = new Dictionary<string, string>()
            {

                { "accountingYear",  DateTime.Now.Year.ToString()},
                { "carrierThreads", "2" },
                { "accNo",new IniFile().IniReadValue("nsrInfo", "accNo", TOAD_FrameworkInfomation.IniFilePath).Decrypt(TOAD_FrameworkInfomation.KEY)},
                { "account", ConfigurationInfo.CfgEntity.HGDM},
                { "nsrdjNo",ConfigurationInfo.CfgEntity.NsrdjNo},
                { "name",ConfigurationInfo.CfgEntity.Name},
                { "shxyNo",ConfigurationInfo.CfgEntity.Code},
                { "nsrType",ConfigurationInfo.CfgEntity.QYLX}
            }.JsonHelperSerializeObject().Encrypt(MHttpHelper.Key.V3);

            // URL-encoding lets the encrypted text sit in the "params" query value without its
            // characters breaking the query string.
            string http = HttpUtility.UrlEncode(paramsJson, Encoding.UTF8);
            return "https://renew.example/xufei?params=" + http + "&from=tool";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CheckSKPInfo(ref string errMsg)
        {
            // 加签前校验本地企业与税控盘信息
            ConfigEntity config = ConfigurationInfo.CfgEntity;
            // The first failing check wins: the password is tested only when Code and CName are
            // both present. errMsg is left untouched when all checks pass, so the caller's initial
            // value then stands.
            if (string.IsNullOrEmpty(config.Code) || string.IsNullOrEmpty(config.CName))
            {
                errMsg = "企业信息不完整，请先登录并保存企业信息。";
            }
            else if (string.IsNullOrEmpty(config.SkpPWD))
            {
                errMsg = "税控盘密码为空，请先设置税控盘密码。";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SilentBackUp()
        {
            object[] obj;
            // These static paths are shared state that DB_To_Backup reads, so they must be set
            // before it is called.
            TOAD_FrameworkInfomation.DBDestPath = Common.GetMyDocumentsFloderPath().AddBackSlash() + CommonTextEnum.IXTATIX_BackupFloderName;
            TOAD_FrameworkInfomation.DBSourcePath = Common.GetDataBasePath();
            // Without a database path the method returns, with no backup and no upload.
            if (TOAD_FrameworkInfomation.DBSourcePath.IsNullOrEmpty())
            {
                return;
            }
            TOAD_FrameworkInfomation.DBSourcePath = TOAD_FrameworkInfomation.DBSourcePath.AddBackSlash() + CommonTextEnum.FLODERNAMEDB;
            // obj[0] acts as a status slot: 0 means success, and DB_To_Backup overwrites it with
            // BACKUP_DBERROR on an exception.
            obj = new object[1]; obj[0] = 0;
            DB_To_Backup(obj);
            if (obj[0].ToInt() == 0)
            {
                AutoUpLoadData();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DB_To_Backup(object[] obj)
        {
            try
            {
                if (!Directory.Exists(TOAD_FrameworkInfomation.DBDestPath))
                {
                    Directory.CreateDirectory(TOAD_FrameworkInfomation.DBDestPath);
                }
                // FileCopy swallows its own exceptions, so a failed copy leaves the status at 0.
                // Only errors in directory creation or path building set BACKUP_DBERROR.
                FileCopy(new object[] {
                    TOAD_FrameworkInfomation.DBSourcePath.AddBackSlash() + TOAD_FrameworkInfomation.DatabasName, TOAD_FrameworkInfomation.DBDestPath.AddBackSlash() + TOAD_FrameworkInfomation.DatabasName, true });
            }
            catch (Exception)
            {
                obj[0] = (int)CommonStatusEnum.BACKUP_DBERROR;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FileCopy(object[] obj)
        {
            try
            {
                // Expected layout is source path, destination path, then the overwrite flag; a
                // too-short array throws and is swallowed like a copy error.
                string SOURCE_FILE_NAME = obj[0].ToString();
                string DEST_FILE_NAME = obj[1].ToString();
                bool overwrite = obj[2].ToBool();
                File.Copy(SOURCE_FILE_NAME, DEST_FILE_NAME, overwrite);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 自动上传数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AutoUpLoadData()
        {
            try
            {
                // Both lists are captured by the thread delegate below and are only used on that
                // thread.
                List<object> accounts = new List<object>(); //代办云账号记录
                List<string> serials = new List<string>(); //记录代办云的相关信息
                int STEP = 0; //定义线程运行的步骤
                // The upload runs on a background STA thread, so AutoUpLoadData returns right
                // after Start and the thread does not keep the process alive.
                Thread backupThread = new Thread(new ThreadStart(delegate
                {
                    /*云代办有关代码段begin*/
                    try
                    {
                        if (ConfigurationInfo.CfgEntity.IsCloudBack == "1") //开启自动云备份
                        { accounts = BackAccess(); } //找寻是否有已存在的自动云备份账号，没有则顺便注册一个新的
                        // A usable reply from GetCloudBackupAccess has exactly four entries: code,
                        // password, updatePwd and message. Error lists have one or two entries, so
                        // they fall through to the else-if.
                        if (accounts != null && accounts.Count == 4)
                        {
                            // When code and both passwords are empty, only the message is kept in
                            // cloudWeb and no upload happens.
                            if (accounts[0].ToStr().IsNullOrEmpty() && accounts[1].ToStr().IsNullOrEmpty() && accounts[2].ToStr().IsNullOrEmpty()) //无任何返回值
                            {
                                if (accounts[3] != null)
                                {
                                    TOAD_FrameworkInfomation.cloudWeb = accounts[3].ToStr(); //云通知信息
                                }
                            }
                            else
                            {
                                serials.Add(accounts[0].ToStr()); //账号
                                serials.Add(accounts[1].ToStr()); //电子流发票密码
                                serials.Add(accounts[2].ToStr()); //原始单据密码
                                serials.Add(ConfigurationInfo.CfgEntity.NsrdjNo);
                                serials.Add(ConfigurationInfo.CfgEntity.QYLX);
                            }
                        }
                        else if (ConfigurationInfo.CfgEntity.IsCloudBack == "1") //代办云上传有关信息（未开启自动云备份时没有上传，不报失败）
                        {
                            TOAD_FrameworkInfomation.cloudWeb = "上传失败！";
                            accounts = null;
                        }
                        // serials holds five entries only after the account branch ran. Two more
                        // are added to make seven: account, two passwords, NsrdjNo, QYLX, the auto
                        // type code and the company name.
                        if (serials != null && serials.Count == 5)
                        {
                            serials.Add(((int)CommonStatusEnum.CLOUD_AUTO_TYPE).ToStr()); //自动代办
                            serials.Add(ConfigurationInfo.CfgEntity.Name); //企业名称
                            int res = DataBackOrRestore.BackToCloud(true, serials); //执行备份数据到云端动作
                            // Pairs the BackToCloud result with the NO5 code, and passes the pair
                            // to ThreadEntrance, whose return value is kept in STEP.
                            var backupResult = new Tuple<int, string>(res, ((int)CommonStatusEnum.NO5).ToStr()); //自动备份文书
                            STEP = ThreadEntrance(backupResult);  //备份文书到云端
                        }
                    }
                    catch (Exception ex) { CommonUtil.WriteErrorLog(MethodBase.GetCurrentMethod().Name, ex.ToString()); }
                    /*云代办有关代码段end*/
                }));
                backupThread.SetApartmentState(ApartmentState.STA);
                backupThread.IsBackground = true;
                backupThread.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取临时文件路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTempFloderPath()
        {
            string path = string.Empty;
            try
            {
                // Path.GetTempPath ends with a directory separator, so plain concatenation forms a
                // valid subfolder path.
                path = System.IO.Path.GetTempPath() + CommonTextEnum.TSSBTEMPFLODER;
                // Creation errors are swallowed and the path is still returned; it stays empty
                // only if GetTempPath itself throws.
                if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }
            }
            catch (Exception)
            {
            }

            return path;
        }


        /// <summary>
        /// 清理临时文件夹
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearTempFloder()
        {
            // GetTempFloderPath creates the folder, so the check normally passes. Delete(true)
            // then removes the folder and all its contents, and the next GetTempFloderPath call
            // recreates it.
            string tmpPath = BusinessDataBiz.GetTempFloderPath();
            if (!Directory.Exists(tmpPath))
            {
                return;
            }
            DirectoryInfo floder = new DirectoryInfo(tmpPath);
            floder.Delete(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> BackAccess()
        {
            List<object> accounts = new List<object>();
            try
            { 
                string jsonResult = string.Empty;
                // Identifies the company by HGDM, NsrdjNo, Code and QYLX, with upload fixed at "2"
                // and the remaining fields empty.
                UserInfoDtoAutoBack userInfo = new UserInfoDtoAutoBack()
                {
                    userName = ConfigurationInfo.CfgEntity.HGDM,
                    nsrdjNo = ConfigurationInfo.CfgEntity.NsrdjNo,
                    swcode = string.Empty,
                    accNo = string.Empty,
                    shxyNo = ConfigurationInfo.CfgEntity.Code,
                    upload = "2",
                    oldCpCode = "",
                    password = string.Empty,
                    qylx = ConfigurationInfo.CfgEntity.QYLX,
                };
                jsonResult = GetHttpUrlAutoBack(userInfo, TOAD_FrameworkInfomation.CloudUrl_BackAccess);
                accounts = GetCloudBackupAccess(jsonResult);
            }
            catch (Exception)
            {
                // On an exception the list holds two entries, the CLOUD_NET_ERROR code and null,
                // which AutoUpLoadData treats as a failed reply because it is not four entries
                // long.
                accounts.Add((int)CommonStatusEnum.CLOUD_NET_ERROR); //网络异常 通知信息
                accounts.Add(null); //帐号
            }
            return accounts;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHttpUrlAutoBack(UserInfoDtoAutoBack user, string urlFormat)
        {
            string paramsStr = string.Empty;
            paramsStr = JsonSerialize<UserInfoDtoAutoBack>(user);
            // SetCryptHttpStr rewrites paramsStr in place. The format then fills {0} with
            // SVUrl_TYPE and {1} with the processed parameters followed by "&hgdm=" and HGDM.
            SetCryptHttpStr(ref paramsStr);
            return string.Format(urlFormat, TOAD_FrameworkInfomation.SVUrl_TYPE, paramsStr + "&hgdm=" + ConfigurationInfo.CfgEntity.HGDM);
        }



        /// <summary>
        /// Receives the URL built by GetHttpUrlAutoBack and turns the reply into the positional
        /// list that AutoUpLoadData indexes from 0 to 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GetCloudBackupAccess(string url)
        {
            List<object> accounts = new List<object>();
            string responseStr = string.Empty;
            try
            {
                GetHttpResponse(url, out responseStr);
                if (string.IsNullOrEmpty(responseStr) == false)
                {
                    // The parsed reply is also stored in the shared
                    // TOAD_FrameworkInfomation.ossAccessInfo, and the list order code, password,
                    // updatePwd, message must match the indexes used by AutoUpLoadData.
                    TOAD_FrameworkInfomation.ossAccessInfo = JsonDeserialize<OSSAccessDto>(responseStr);
                    accounts.Add(TOAD_FrameworkInfomation.ossAccessInfo.code);
                    accounts.Add(TOAD_FrameworkInfomation.ossAccessInfo.password);
                    accounts.Add(TOAD_FrameworkInfomation.ossAccessInfo.updatePwd);
                    accounts.Add(TOAD_FrameworkInfomation.ossAccessInfo.message);
                }
                else
                {
                    // An empty reply gives a single-entry list holding the network error code.
                    accounts.Add((int)CommonStatusEnum.CLOUD_NET_ERROR); //网络异常 通知信息
                }
            }
            catch (Exception)
            {
                accounts.Add((int)CommonStatusEnum.CLOUD_NET_ERROR); //网络异常 通知信息
            }
            return accounts;
        }
    }
}
