/*
 * Handles the server calls for marking a login and for uploading downloaded declarations.
 * SerialUploadBgdNoNew first asks for a temporary storage key. If the key's code is 0, it uploads
 * each file to cloud storage and tells the server which names succeeded. If the key test fails, or
 * the file step throws, it sends the file contents inside the notice itself. Both notice paths
 * encode their parameter JSON with ExtendLogic.EncodeCBCstr and DES_SERIAL_Key, then post it to
 * QueryAndUpdatePzxxUrl with a 30 second timeout. A CompactPostRes code of 200 means success. The
 * login call signs its request with HttpMD5 over the method JSON and several session values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using IXTATIX.Client.Log;
using System.Runtime.InteropServices;
using IXTATIX.Client.Sign;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 
    /// </summary>
    public partial class BusinessDataBiz
    {
        #region 核心1.0方法
        //设置标记用户登录的方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CompactPostRes UplodeLoginInfo(string hgdm, string shxyNo, string cName, string qylx, string phone)
        {
            IDictionary<string, string> parameters;
            string strBodyData;
            CompactPostRes result = new CompactPostRes();
            try
            {
                // An empty request string means serialization failed. The default result is
                // returned without any network call.
                string requestData = GetLoginData(hgdm, shxyNo, cName, qylx, phone);
                if (string.IsNullOrEmpty(requestData))
                {
                    return result;
                }
                parameters = new Dictionary<string, string>();
                parameters.Add("data", requestData);
                //超时30秒
                strBodyData = HttpPost(TOAD_FrameworkInfomation.AddPopenidMapUrl, parameters, 30000);
                if (string.IsNullOrEmpty(strBodyData))
                {
                    return result;
                }
                // A reply that is not empty is parsed as is, so the caller must check its code.
                result = DeserializeJsonToObject<CompactPostRes>(strBodyData);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return result;
        }

        //获取登录的数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetLoginData(string hgdm, string shxyNo, string cName, string qylx, string phone)
        {
            string strJson = string.Empty;
            try
            {
                // Region and pwd are fixed values, userGuid repeats hgdm, and the many null
                // entries are serialized as JSON null.
                Dictionary<string, Object> parmDic = new Dictionary<string, Object>() { { "hgdm", hgdm }, { "shxyNo", shxyNo }, { "cName", cName }, { "region", "gd" }
                    ,{"client",TOAD_FrameworkInfomation.QyId }, { "pwd", "IXTATIX.All"},{ "cerNo", null },{ "ip", null },{ "port", null },{ "mac", null }
                    ,{ "netcardserial", null },{ "inspectioncode", null },{ "browser", null },{ "gpsflag", null }
                    ,{ "appip", null },{ "appport", null },{ "appmac", null },{ "appnetserial", null },{ "appinspection", null } ,{ "phone",phone } ,{"qyType",qylx }
                    ,{"requestSource","Web" },{"userGuid",hgdm } };
                Dictionary<string, string> otherParm = new Dictionary<string, string>
                {
                    { "method", "w.v9.authService.everyEntryAuthentication.get" },
                    { "ywlx", "AddPopenidMap" }

                };

                // The signature is computed over the small method/ywlx JSON, not over parmDic. The
                // sign is added to parmDic only after it has been computed, so it is not part of
                // the signed text.
                strJson = JsonConvert.SerializeObject(otherParm);
                //获取签名 
                strJson = strJson.Replace("\\ ", " ");
                // The concatenation order matters to the signature: method JSON, hgdm, phone,
                // Openids, Token. A null value formats as empty text.
                string nameValuestr = string.Format("{0}{1}{2}{3}{4}", strJson, hgdm, phone, TOAD_FrameworkInfomation.Openids, TOAD_FrameworkInfomation.Token);
                string appKey = TOAD_FrameworkInfomation.HttpCenterKeyString;
                string sign = HttpHelper.HttpMD5(nameValuestr, appKey);
                parmDic.Add("sign", sign);
                strJson = JsonConvert.SerializeObject(parmDic);
                strJson = strJson.Replace("\\ ", " ");
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                // Any failure yields an empty string, which UplodeLoginInfo treats as nothing to
                // send.
                strJson = string.Empty;
            }

            return strJson;

        }

        /// <summary>
        /// 上传报关单编号信息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SerialUploadBgdNoNew(ConfigEntity config, List<string> bgdData, List<string> bgdFileName, string autoFlag = "0")
        {
            try
            {
                // Element [0] is the key's code. If the key request itself fails, the list is
                // empty, the index throws, and the catch returns false without trying the inline
                // path. The code -89 takes the else-if branch to the inline upload.
                if (int.Parse(TestSerialSignState(config.Code, out var accessDto)[0].ToString()) == 0)
                {
                    //上传附件
                    var dic = PutBgdFileList(accessDto, bgdData, bgdFileName);
                    // A null result occurs only when PutBgdFileList threw, for example on a
                    // duplicate file name. In that case every file is sent inline instead.
                    if (dic != null)
                    {
                        var list = new List<string>();
                        foreach (var item in dic)
                        {
                            // Only names whose upload returned 0 are sent to the server. Failed
                            // files are left out, and if all of them fail, an empty list is still
                            // posted.
                            if (item.Value)
                                list.Add(item.Key);
                        }
                        if (NoticeSerialBgdPath(config, list, autoFlag).code == 200)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (AiUploadBgdNo(config, GetBgdNoList(bgdData), bgdData, bgdFileName).code == 200)
                        {
                            return true;
                        }
                    }
                }
                else if (AiUploadBgdNo(config, GetBgdNoList(bgdData), bgdData, bgdFileName).code == 200)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// 远程下载的报关单文件名：主体 税务机关 纳税人识别号 日期 1；日期取该行下载区间的结束日，按月分段的各行不重名
        /// </summary>
        public static string GetBgdFileName(string qyId, Dictionary<string, string> row)
        {
            // For example, qyId Q, row SwCode S, Code N and an edate with its dashes removed give
            // "Q S N <eight digits> 1". A row without one of these keys throws
            // KeyNotFoundException.
            return qyId + ' ' + row["ALKEYSJSWJG"] + ' ' + row["ALKEYNSRSBH"] + ' ' + row["edate"].Replace("-", "") + " 1";
        }

        /// <summary>
        /// 远程下载的连续网络错误计数：正常应答后清零；出错时计数，连续六次出错仍重试，再出错返回 false（放弃本批）
        /// </summary>
        public static bool CountNetError(ref int errors, bool replied)
        {
            if (replied)
            {
                errors = 0;
                return true;
            }
            // Traced: with errors at 0 through 5, the call returns true and increments. At 6 it
            // returns false. So six failures in a row keep retrying and the seventh gives up.
            return errors++ <= 5;
        }
        /// <summary>
        /// 上传报关单附件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, bool> PutBgdFileList(OSSAccessDto accessDto, List<string> bgdData, List<string> bgdFileName)
        {
            try
            {
                var fileDic = new Dictionary<string, bool>();

                // bgdFileName must have at least as many entries as bgdData. A repeated file name
                // makes Dictionary.Add throw, so the method returns null.
                for (int i = 0; i < bgdData.Count; i++)
                {
                    //上传文件到OSS
                    if (UpLoadFileToCloud(accessDto, "", bgdFileName[i], bgdData[i]) == 0)
                        fileDic.Add(bgdFileName[i], true);
                    else
                        fileDic.Add(bgdFileName[i], false);
                }
                return fileDic;

            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return null;
            }

        }
        /// <summary>
        ///  测试当前企业密钥
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<object> TestSerialSignState(string shxyNo, out OSSAccessDto accessDto)
        {
            // accessDto stays null unless a non-empty reply was parsed.
            List<object> list = new List<object>(); accessDto = null;
            UserInfoDto user = new UserInfoDto { SHXY_NO = shxyNo, FOLDER = "td8" };
            try
            {
                var parmJson = GetBizContentDto(user, "w.v9.securityService.obtainTempPublicKeySecret.get");
                var getresult = string.Empty;
                // A return of 0 from GetHttpResponse means the request succeeded. Any other value
                // leaves the list empty.
                if (GetHttpResponse(parmJson, out getresult) == 0)
                {
                    if (!string.IsNullOrEmpty(getresult))
                    {
                        accessDto = JsonDeserialize<OSSAccessDto>(getresult);
                        list.Add(accessDto.code);
                        list.Add(accessDto.message);
                    }
                    else
                    {
                        list.Add(-89);//阿里云未授权，请直接上传获取号码的图片！
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                // An exception yields -89, the same code as an empty reply, which sends the caller
                // to the inline upload path.
                list.Add(-89);
            }
            return list;
        }

        /// <summary>
        /// 上传文件到云存储
        /// </summary>
        /// <param name="accessDto"></param>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="cloudFileName">云端文件名</param>
        /// <param name="bufferData">文件内容</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int UpLoadFileToCloud(OSSAccessDto accessDto, string filePath, string cloudFileName, string bufferData = null)
        {
            int result = 0;
            try
            {
                // A local path takes priority over buffer content. If both are empty, nothing is
                // uploaded and the result stays 0, which callers count as success.
                if (!string.IsNullOrEmpty(filePath))
                {
                    result = PutObject(dto: accessDto, localFilePath: filePath, fileKey: $"{accessDto.GetLowerFolderPath()}/{cloudFileName}", content: null);
                }
                else if (!string.IsNullOrEmpty(bufferData))
                {
                    result = PutObject(dto: accessDto, localFilePath: "", fileKey: $"{accessDto.GetLowerFolderPath()}/{cloudFileName}", content: bufferData);
                }
            }
            catch (Exception ex)
            {
                // Any exception maps to CLOUD_NET_ERROR rather than 0, so the file counts as
                // failed.
                result = (int)CommonStatusEnum.CLOUD_NET_ERROR;
                Logger.Writer.Error(ex.ToString());
            }
            return result;
        }
        #endregion

        #region 核心2.0方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMD5HashFromFile(string fileName)//获取文件md5值
        {
            try
            {
                // FileMode.Open requires the file to exist. Any failure is logged and returns an
                // empty string.
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
                var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // "x2" gives two lowercase hex digits per byte, so an MD5 hash becomes 32
                    // characters.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Logger.Writer.Error($"{nameof(GetMD5HashFromFile)}：" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// c# 加密串组合
        /// </summary>
        /// <param name="str"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCryptHttpStr(ref string str)
        {
            var cipher = string.Empty;
            // Crypt_Str is called with mode 1 and its ANSI result is copied into a managed string.
            cipher = Marshal.PtrToStringAnsi(Crypt_Str(str, 1));
            // Replacing "+" with "_" and "/" with "-" keeps the text intact when it is placed in
            // the query string by GetBizContentDto.
            cipher = cipher.Replace("+", "_");
            cipher = cipher.Replace("/", "-");
            str = cipher;
        }

        /// <summary>
        /// 序列化为JSON字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string JsonToString<T>(T t)
        {
            StringBuilder builder = new StringBuilder();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.Serialize(t, builder);//转实体
            return builder.ToString();//到 string
        }

        /// <summary>
        ///  反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T JsonDeserialize<T>(string json)
        {
            JavaScriptSerializer jsoner = new JavaScriptSerializer();
            return jsoner.Deserialize<T>(json);
        }
        #endregion
        #region 上传报关单路劲及附件
        /// <summary>
        /// 获取上传秘钥请求参数
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetBizContentDto(UserInfoDto dto, string method)
        {
            var str = string.Empty;
            // The DTO is serialized, then encrypted in place, then sent as the params query value
            // next to the method and the fixed client value.
            str = JsonToString(dto);
            SetCryptHttpStr(ref str);
            return string.Format("{0}?method={1}&client={2}&params={3}", TOAD_FrameworkInfomation.ServicesCommonUrl, method, "kxfwpt", str);
        }


        /// <summary>
        /// 从云存储下载文件
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="filePath"></param>
        /// <param name="cloudFileName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int DownLoadFileFromCloud(OSSAccessDto dto, string filePath, string cloudFileName)
        {
            int result = 0;
            try
            {
                // Uses the same key scheme as uploads, the lowercase folder path plus "/" plus the
                // file name, so a name uploaded by UpLoadFileToCloud can be fetched back.
                result = GetObjectPartly(dto: dto, localFilePath: filePath, fileKey: $"{dto.GetLowerFolderPath()}/{cloudFileName}");
            }
            catch (Exception ex)
            {
                // Any exception maps to CLOUD_NET_ERROR.
                result = (int)CommonStatusEnum.CLOUD_NET_ERROR;
                Logger.Writer.Error("从阿里云获取Word文件失败:" + ex.ToString());
            }
            return result;
        }
        #region  通知服务器储存
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSerialBgd(ConfigEntity config, List<string> bgdFileName, string autoFlag = "0")
        {
            var str = string.Empty;
            try
            {
                //通知服务器储存
                Dictionary<string, Object> parmDic = new Dictionary<string, Object>() { { "qyId", config.QyId }, { "userGuid", config.UserGuid }, { "hgdm", config.HGDM }, { "shxyNo", config.NsrdjNo }, { "code", config.Code }
                    ,{"swcode",config.SwCode } };

                // Serial_bravivia_flag selects both requestSource and appKey, and the two are
                // always set together.
                if (TOAD_FrameworkInfomation.Serial_bravivia_flag)//序列号已压堆栈 
                {
                    parmDic.Add("requestSource", "bravivia");
                    parmDic.Add("appKey", "");
                }
                else
                {
                    parmDic.Add("requestSource", "RPA");
                    parmDic.Add("appKey", "YOUR_APP_KEY");
                }
                parmDic.Add("phone", config.Phone);
                parmDic["userGuid"] = config.UserGuid;
                // The successful file names go into the encoded parameter as a JSON array.
                parmDic.Add("bgdFileName", bgdFileName);

                parmDic.Add("autoFlag", autoFlag);

                string paramStr = JsonConvert.SerializeObject(parmDic);
                // Only the inner parameter is encoded. The ywlx and method values stay readable in
                // the outer JSON.
                paramStr = ExtendLogic.EncodeCBCstr(paramStr, TOAD_FrameworkInfomation.DES_SERIAL_Key);


                Dictionary<string, string> parmDic1 = new Dictionary<string, string>() {
                    { "ywlx", "updateYwBgdClpathForBravivia" },
                    { "method", "wGDcustoms" },
                    { "param",paramStr }
                };
                str = JsonConvert.SerializeObject(parmDic1);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                // An empty string makes NoticeSerialBgdPath return the default result without
                // posting.
                str = "";
            }

            return str;
        }
        /// <summary>
        /// 通知序列号模式
        /// </summary>
        /// <param name="config"></param>
        /// <param name="bgdFileName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CompactPostRes NoticeSerialBgdPath(ConfigEntity config, List<string> bgdFileName, string autoFlag = "0")
        {
            // The result keeps its default code unless a reply is parsed, so callers comparing
            // with 200 treat no reply as failure.
            CompactPostRes result = new CompactPostRes();
            try
            {
                string requestData = GetSerialBgd(config, bgdFileName, autoFlag);
                if (string.IsNullOrEmpty(requestData))
                {
                    return result;
                }
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("data", requestData);

                //这块是通过config配置的接口地址的。
                //超时30秒
                string strBodyData = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxUrl, parameters, 30000);
                if (!string.IsNullOrEmpty(strBodyData))
                {
                    result = DeserializeJsonToObject<CompactPostRes>(strBodyData);
                }

                // Every reply other than 200 has its msg written to the error log.
                if (result.code != 200)
                {
                    Logger.Writer.Error(result.msg);
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return result;
        }
        #endregion

        #region  通知服务器储存
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSerialBgdNo(ConfigEntity config, List<BgdNoEntity> bgdNoList, List<string> bgdData, List<string> bgdFileName)
        {
            var str = string.Empty;
            try
            {
                //通知服务器储存
                Dictionary<string, Object> parmDic = new Dictionary<string, Object>() { { "hgdm", config.HGDM }, { "shxyNo", config.NsrdjNo }
                    , { "code", config.Code }   , { "swcode", config.SwCode } };

                if (TOAD_FrameworkInfomation.Serial_bravivia_flag)//序列号已压堆栈 
                {
                    parmDic.Add("requestSource", "bravivia");
                    parmDic.Add("appKey", "");
                }
                else
                {
                    parmDic.Add("requestSource", "RPA");
                    parmDic.Add("appKey", "YOUR_APP_KEY");
                }
                parmDic.Add("phone", config.Phone);
                parmDic.Add("userGuid", config.UserGuid);
                parmDic.Add("bgdFileName", bgdFileName);

                string paramStr = JsonConvert.SerializeObject(parmDic);
                paramStr = ExtendLogic.EncodeCBCstr(paramStr, TOAD_FrameworkInfomation.DES_SERIAL_Key);


                var uploadEntity = new UploadBgdNoEntity
                {
                    ywlx = "updateYwBgdClpathForBravivia",
                    method = "wGDcustoms",
                    param = paramStr
                };

                List<BgdFileEntity> body2 = new List<BgdFileEntity>();
                BgdFileEntity bgd = new BgdFileEntity();
                // Pairs content and name by index. Each content string is converted to UTF-8 and
                // Base64, then "+" becomes "_" and "/" becomes "-". If there are fewer names than
                // contents, an exception is thrown, the request string becomes empty and nothing
                // is posted.
                for (int i = 0; i < bgdData.Count; i++)
                {
                    bgd = new BgdFileEntity();
                    bgd.bgdFileName = bgdFileName[i];
                    var base64 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(bgdData[i]));
                    base64 = base64.Replace("+", "_");
                    base64 = base64.Replace("/", "-");
                    bgd.bytes = base64;
                    body2.Add(bgd);
                }

                uploadEntity.body2 = body2;
                str = JsonConvert.SerializeObject(uploadEntity);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                str = "";
            }

            return str;
        }

        /// <summary>
        /// AI自动上传报关单号
        /// </summary>
        /// <param name="config"></param>
        /// <param name="bgdNoList"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CompactPostRes AiUploadBgdNo(ConfigEntity config, List<BgdNoEntity> bgdNoList, List<string> bgdData, List<string> bgdFileName)
        {
            CompactPostRes result = new CompactPostRes();
            try
            {
                // An empty request string means building it failed. The default result is returned
                // and the caller sees a code other than 200.
                string requestData = GetSerialBgdNo(config, bgdNoList, bgdData, bgdFileName);
                if (string.IsNullOrEmpty(requestData))
                {
                    return result;
                }
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("data", requestData);

                //这块是通过config配置的接口地址的。
                //超时30秒
                string strBodyData = HttpPost(TOAD_FrameworkInfomation.QueryAndUpdatePzxxUrl, parameters, 30000);
                if (!string.IsNullOrEmpty(strBodyData))
                {
                    result = DeserializeJsonToObject<CompactPostRes>(strBodyData);
                }

                if (result.code != 200)
                {
                    Logger.Writer.Error(result.msg);
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return result;
        }
        #endregion
        #endregion
    }
}
