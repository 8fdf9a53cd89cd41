/*
 * Keeps the client's settings in the static ConfigEntity CfgEntity and moves them between memory
 * and the ini file at TOAD_FrameworkInfomation.IniFilePath. LoadConfiguration builds fixed choice
 * lists and then reads the UserSign section, undoing each value's stored form: DES with
 * TOAD_FrameworkInfomation.KEY for codes, names and login data, Base64 for flags and indexes, and
 * fixed character positions for the download switches. SaveConfiguration writes the same keys back
 * in the same forms, but rewrites the company block only while CfgEntity._HGDMIsDirty is set. It
 * also stores a KAKL value derived from six company fields, which Check later recomputes and
 * compares. GetConfigValue and SetConfigValue give DES-encrypted access to single keys, and the
 * CompanyTemp methods are built on them.
 */
using System;
using System.Collections.ObjectModel;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 配置信息
    /// </summary>
    public class ConfigurationInfo
    {
        #region 变量

        /// <summary>
        /// 从ini文件中读取数据的对象
        /// </summary>
        private static readonly IniFile m_IniFile;

        #endregion 变量

        #region 静态属性

        public static string Guid { get; set; }

        #endregion 静态属性

        #region 载入/保存配置信息方法

        /// <summary>
        /// 载入配置信息
        /// </summary>
        /// <returns>bool</returns>
        public static bool LoadConfiguration()
        {
            // Any exception in the load is logged, and false is returned. Fields assigned before
            // the failing step keep their new values, while later ones keep whatever they held
            // before.
            try
            {
                // A fresh IniFile is used here, while GetConfigValue and SetConfigValue use the
                // shared m_IniFile created by the static constructor.
                var ini = new IniFile();

                // The date choices are rebuilt on every load. Key 1 is "否" (no), keys 2 to 32 show
                // day numbers 1 to 31 (key k shows k−1, so key 10 shows "9"), and keys 33 to 36
                // show Monday to Thursday.
                CfgEntity.ComboBoxData_Date = new ObservableCollection<ComboBoxData>
                {
                    new ComboBoxData { KeyValue = 1, ContentValue = "否" },
                    new ComboBoxData { KeyValue = 2, ContentValue = "1" },
                    new ComboBoxData { KeyValue = 3, ContentValue = "2" },
                    new ComboBoxData { KeyValue = 4, ContentValue = "3" },
                    new ComboBoxData { KeyValue = 5, ContentValue = "4" },
                    new ComboBoxData { KeyValue = 6, ContentValue = "5" },
                    new ComboBoxData { KeyValue = 7, ContentValue = "6" },
                    new ComboBoxData { KeyValue = 8, ContentValue = "7" },
                    new ComboBoxData { KeyValue = 9, ContentValue = "8" },
                    new ComboBoxData { KeyValue = 10, ContentValue = "9" },
                    new ComboBoxData { KeyValue = 11, ContentValue = "10" },
                    new ComboBoxData { KeyValue = 12, ContentValue = "11" },
                    new ComboBoxData { KeyValue = 13, ContentValue = "12" },
                    new ComboBoxData { KeyValue = 14, ContentValue = "13" },
                    new ComboBoxData { KeyValue = 15, ContentValue = "14" },
                    new ComboBoxData { KeyValue = 16, ContentValue = "15" },
                    new ComboBoxData { KeyValue = 17, ContentValue = "16" },
                    new ComboBoxData { KeyValue = 18, ContentValue = "17" },
                    new ComboBoxData { KeyValue = 19, ContentValue = "18" },
                    new ComboBoxData { KeyValue = 20, ContentValue = "19" },
                    new ComboBoxData { KeyValue = 21, ContentValue = "20" },
                    new ComboBoxData { KeyValue = 22, ContentValue = "21" },
                    new ComboBoxData { KeyValue = 23, ContentValue = "22" },
                    new ComboBoxData { KeyValue = 24, ContentValue = "23" },
                    new ComboBoxData { KeyValue = 25, ContentValue = "24" },
                    new ComboBoxData { KeyValue = 26, ContentValue = "25" },
                    new ComboBoxData { KeyValue = 27, ContentValue = "26" },
                    new ComboBoxData { KeyValue = 28, ContentValue = "27" },
                    new ComboBoxData { KeyValue = 29, ContentValue = "28" },
                    new ComboBoxData { KeyValue = 30, ContentValue = "29" },
                    new ComboBoxData { KeyValue = 31, ContentValue = "30" },
                    new ComboBoxData { KeyValue = 32, ContentValue = "31" },
                    new ComboBoxData { KeyValue = 33, ContentValue = "周一" },
                    new ComboBoxData { KeyValue = 34, ContentValue = "周二" },
                    new ComboBoxData { KeyValue = 35, ContentValue = "周三" },
                    new ComboBoxData { KeyValue = 36, ContentValue = "周四" },
                };
                // Key 1 is "任意" (any time), and key k from 2 to 25 shows the hour k−2. For
                // example, key 10 shows "08:00".
                CfgEntity.ComboBoxData_Time = new ObservableCollection<ComboBoxData>{
                                                                                    new ComboBoxData { KeyValue=1,ContentValue="任意"},
                                                                                    new ComboBoxData { KeyValue=2,ContentValue="00:00"},
                                                                                    new ComboBoxData { KeyValue=3,ContentValue="01:00"},
                                                                                    new ComboBoxData { KeyValue=4,ContentValue="02:00"},
                                                                                    new ComboBoxData { KeyValue=5,ContentValue="03:00"},
                                                                                    new ComboBoxData { KeyValue=6,ContentValue="04:00"},
                                                                                    new ComboBoxData { KeyValue=7,ContentValue="05:00"},
                                                                                    new ComboBoxData { KeyValue=8,ContentValue="06:00"},
                                                                                    new ComboBoxData { KeyValue=9,ContentValue="07:00"},
                                                                                    new ComboBoxData { KeyValue=10,ContentValue="08:00"},
                                                                                    new ComboBoxData { KeyValue=11,ContentValue="09:00"},
                                                                                    new ComboBoxData { KeyValue=12,ContentValue="10:00"},
                                                                                    new ComboBoxData { KeyValue=13,ContentValue="11:00"},
                                                                                    new ComboBoxData { KeyValue=14,ContentValue="12:00"},
                                                                                    new ComboBoxData { KeyValue=15,ContentValue="13:00"},
                                                                                    new ComboBoxData { KeyValue=16,ContentValue="14:00"},
                                                                                    new ComboBoxData { KeyValue=17,ContentValue="15:00"},
                                                                                    new ComboBoxData { KeyValue=18,ContentValue="16:00"},
                                                                                    new ComboBoxData { KeyValue=19,ContentValue="17:00"},
                                                                                    new ComboBoxData { KeyValue=20,ContentValue="18:00"},
                                                                                    new ComboBoxData { KeyValue=21,ContentValue="19:00"},
                                                                                    new ComboBoxData { KeyValue=22,ContentValue="20:00"},
                                                                                    new ComboBoxData { KeyValue=23,ContentValue="21:00"},
                                                                                    new ComboBoxData { KeyValue=24,ContentValue="22:00"},
                                                                                    new ComboBoxData { KeyValue=25,ContentValue="23:00"}
                                                                                };
                // Key n shows "every n days" for n from 1 to 31, so key and interval are the same
                // number.
                CfgEntity.ComboBoxData_Days = new ObservableCollection<ComboBoxData>{
                     new ComboBoxData { KeyValue=1,ContentValue="每1天"},
                     new ComboBoxData { KeyValue=2,ContentValue="每2天"},
                     new ComboBoxData { KeyValue=3,ContentValue ="每3天"},
                     new ComboBoxData { KeyValue=4,ContentValue="每4天"},
                     new ComboBoxData { KeyValue=5,ContentValue="每5天"},
                     new ComboBoxData { KeyValue=6,ContentValue="每6天"},
                     new ComboBoxData { KeyValue=7,ContentValue="每7天"},
                     new ComboBoxData { KeyValue=8,ContentValue="每8天"},
                     new ComboBoxData { KeyValue=9,ContentValue="每9天"},
                     new ComboBoxData { KeyValue=10,ContentValue="每10天"},
                     new ComboBoxData { KeyValue=11,ContentValue="每11天"},
                     new ComboBoxData { KeyValue=12,ContentValue="每12天"},
                     new ComboBoxData { KeyValue=13,ContentValue="每13天"},
                     new ComboBoxData { KeyValue=14,ContentValue="每14天"},
                     new ComboBoxData { KeyValue=15,ContentValue="每15天"},
                     new ComboBoxData { KeyValue=16,ContentValue="每16天"},
                     new ComboBoxData { KeyValue=17,ContentValue="每17天"},
                     new ComboBoxData { KeyValue=18,ContentValue="每18天"},
                     new ComboBoxData { KeyValue=19,ContentValue="每19天"},
                     new ComboBoxData { KeyValue=20,ContentValue="每20天"},
                     new ComboBoxData { KeyValue=21,ContentValue="每21天"},
                     new ComboBoxData { KeyValue=22,ContentValue="每22天"},
                     new ComboBoxData { KeyValue=23,ContentValue="每23天"},
                     new ComboBoxData { KeyValue=24,ContentValue="每24天"},
                     new ComboBoxData { KeyValue=25,ContentValue="每25天"},
                     new ComboBoxData { KeyValue=26,ContentValue="每26天"},
                     new ComboBoxData { KeyValue=27,ContentValue="每27天"},
                     new ComboBoxData { KeyValue=28,ContentValue="每28天"},
                     new ComboBoxData { KeyValue=29,ContentValue="每29天"},
                     new ComboBoxData { KeyValue=30,ContentValue="每30天"},
                     new ComboBoxData { KeyValue=31,ContentValue="每31天"},
                };

                // HGDM is stored DES-encrypted. The decryption is only attempted on a non-empty
                // value, because the empty string is how SaveConfiguration and SetHGDMEmpty record
                // "no code".
                CfgEntity.HGDM = ini.IniReadValue("UserSign", "HGDM", TOAD_FrameworkInfomation.IniFilePath);

                if (!string.IsNullOrEmpty(CfgEntity.HGDM))
                {
                    CfgEntity.HGDM = BizFunction.DESDecrypst(CfgEntity.HGDM, TOAD_FrameworkInfomation.KEY);
                    // The log file name only gains an HGDM prefix here when the ini holds one. The
                    // name is LogPath + HGDM + "_" + yyyyMMdd + ".log", or LogPath + yyyyMMdd +
                    // ".log" when the decrypted code is empty.
                    Logger.Writer.File = TOAD_FrameworkInfomation.LogPath + (string.IsNullOrEmpty(CfgEntity.HGDM) ? "" : CfgEntity.HGDM + "_") + DateTime.Now.ToString("yyyyMMdd") + ".log";
                }

                // DecodeKakPWD accepts both the encrypted form and the older Base64-only form, so
                // an existing ini keeps working.
                CfgEntity.KakPWD = DecodeKakPWD(ini.IniReadValue("UserSign", "KakPWD", TOAD_FrameworkInfomation.IniFilePath));
                // A fresh ini has none of these keys: an empty value reads as false / 0, and the load goes on.
                CfgEntity.AutoDown = bool.TryParse(BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "AutoDown", TOAD_FrameworkInfomation.IniFilePath)), out bool autoDown) && autoDown;
                // These three indexes are stored only Base64-encoded, not encrypted, and are read
                // back as whole numbers through BizFunction.ToInt.
                CfgEntity.DateIndex = BizFunction.ToInt(BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "DateIndex", TOAD_FrameworkInfomation.IniFilePath)));
                CfgEntity.TimeIndex = BizFunction.ToInt(BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "TimeIndex", TOAD_FrameworkInfomation.IniFilePath)));
                CfgEntity.DaysIndex = BizFunction.ToInt(BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "DaysIndex", TOAD_FrameworkInfomation.IniFilePath)));
                // 每月从该日起开机即下载；未配置时没有这一天
                string upAutoDay = BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "BGD_Up_Auto_Day", TOAD_FrameworkInfomation.IniFilePath));
                // int.MaxValue stands for "no day set" because no day of a month can reach it. Any
                // non-empty value is converted with BizFunction.ToInt.
                CfgEntity.BGD_Up_Auto_Day = upAutoDay == "" ? int.MaxValue : BizFunction.ToInt(upAutoDay);
                // QYLX, GUID and QYGUID are stored Base64-encoded only. SaveConfiguration writes
                // them back the same way.
                CfgEntity.QYLX = BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "QYLX", TOAD_FrameworkInfomation.IniFilePath));
                CfgEntity.UserGuid = BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "GUID", TOAD_FrameworkInfomation.IniFilePath));
                CfgEntity.QyId = BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "QYGUID", TOAD_FrameworkInfomation.IniFilePath));
                // KHJLH is taken as stored, with no decoding. SaveConfiguration never writes this
                // key.
                CfgEntity.Khjlh = ini.IniReadValue("UserSign", "KHJLH", TOAD_FrameworkInfomation.IniFilePath);

                // Code, CName, Phone, KAKL and SwCode all follow the same pattern: each is
                // DES-decrypted only when the stored value is non-empty.
                CfgEntity.Code = ini.IniReadValue("UserSign", "Code", TOAD_FrameworkInfomation.IniFilePath);

                if (!string.IsNullOrEmpty(CfgEntity.Code))
                    CfgEntity.Code = BizFunction.DESDecrypst(CfgEntity.Code, TOAD_FrameworkInfomation.KEY);

                CfgEntity.CName = ini.IniReadValue("UserSign", "CName", TOAD_FrameworkInfomation.IniFilePath);

                if (!string.IsNullOrEmpty(CfgEntity.CName))
                    CfgEntity.CName = BizFunction.DESDecrypst(CfgEntity.CName, TOAD_FrameworkInfomation.KEY);

                CfgEntity.Phone = ini.IniReadValue("UserSign", "Phone", TOAD_FrameworkInfomation.IniFilePath);

                if (!string.IsNullOrEmpty(CfgEntity.Phone))
                    CfgEntity.Phone = BizFunction.DESDecrypst(CfgEntity.Phone, TOAD_FrameworkInfomation.KEY);

                // KAKL is decrypted into CfgEntity.Key. Check compares this value against a hash
                // recomputed from the loaded company fields.
                CfgEntity.Key = ini.IniReadValue("UserSign", "KAKL", TOAD_FrameworkInfomation.IniFilePath);

                if (!string.IsNullOrEmpty(CfgEntity.Key))
                    CfgEntity.Key = BizFunction.DESDecrypst(CfgEntity.Key, TOAD_FrameworkInfomation.KEY);

                CfgEntity.SwCode = ini.IniReadValue("UserSign", "SwCode", TOAD_FrameworkInfomation.IniFilePath);

                if (!string.IsNullOrEmpty(CfgEntity.SwCode))
                    CfgEntity.SwCode = BizFunction.DESDecrypst(CfgEntity.SwCode, TOAD_FrameworkInfomation.KEY);

                // The download switches come from one Base64 string that ReadDownloadSettings
                // parses by character position.
                ReadDownloadSettings(BizFunction.DecodeBase64(ini.IniReadValue("UserSign", "Download", TOAD_FrameworkInfomation.IniFilePath)));

                // 登录用户：用户名、密码、令牌（重启后仍为已登录）
                CfgEntity.UserName = GetConfigValue("UserSign", "UserName");
                // The login triple goes through GetConfigValue, so each value is DES-decrypted and
                // an empty stored value comes back as string.Empty.
                CfgEntity.password = GetConfigValue("UserSign", "Password");
                CfgEntity.token = GetConfigValue("UserSign", "Token");
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return false;
            }

            // True means every read and decode above completed without an exception. It says
            // nothing about whether the values are complete or consistent.
            return true;
        }

        /// <summary>
        /// 从配置字符串中读取批量下载相关的配置
        /// </summary>
        /// <param name="p_Settings">批量下载配置字符串</param>
        private static void ReadDownloadSettings(string p_Settings)
        {
            // This has its own try, so a malformed settings string only leaves some switches
            // unchanged and does not make LoadConfiguration fail.
            try
            {
                // Each switch is true only when one specific character is "1". Local switches sit
                // at positions 3, 11 and 19, and remote switches at 7, 15 and 23, so the string
                // needs at least 24 characters.
                TOAD_FrameworkInfomation.BGDDownloadEnable = p_Settings.Substring(3, 1).Equals("1");
                TOAD_FrameworkInfomation.JQEnable = p_Settings.Substring(11, 1).Equals("1");
                TOAD_FrameworkInfomation.SJQYEnable = p_Settings.Substring(19, 1).Equals("1");

                // The local switches are set before the remote ones. With a string of only 12
                // characters, for example, BGDDownloadEnable and JQEnable are set, the read at 19
                // throws, and SJQYEnable and all three remote switches keep their earlier values.
                TOAD_FrameworkInfomation.BGDDownloadRemoteEnable = p_Settings.Substring(7, 1).Equals("1");
                TOAD_FrameworkInfomation.JQRemoteEnable = p_Settings.Substring(15, 1).Equals("1");
                TOAD_FrameworkInfomation.SJQYRemoteEnable = p_Settings.Substring(23, 1).Equals("1");
            }
            catch (Exception ex)
            {
                // A string that is too short or null ends up here. The exception is logged and the
                // switches already assigned stay as they are.
                Logger.Writer.Log(ex.ToString(), LogLevel.Error, "ExampleCompany");
            }
        }

        /// <summary>
        /// 检查海关代码是否为空.
        /// </summary>
        /// <returns>海关代码是否为空.</returns>
        public static bool HGDMIsEmpty()
        {
            // This reflects the in-memory CfgEntity.HGDM, not the ini file. It stays unchanged
            // after SetHGDMEmpty until the next LoadConfiguration.
            return string.IsNullOrEmpty(CfgEntity.HGDM);
        }

        /// <summary>
        /// 设置海关代码为空
        /// </summary>
        /// <returns>bool</returns>
        public static bool SetHGDMEmpty()
        {
            try
            {
                var ini = new IniFile();
                // Only the ini entry is cleared, and CfgEntity.HGDM keeps its value. A later
                // SaveConfiguration with _HGDMIsDirty set would write the in-memory code back.
                ini.IniWriteValue("UserSign", "HGDM", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置连接的GUID
        /// </summary>
        /// <param name="guid">连接的GUID</param>
        public static bool SetConnectGUID(string guid)
        {
            try
            {
                var ini = new IniFile();
                // CONNECT_GUID is written as given, with no encryption or Base64. Nothing in this
                // class reads it back.
                ini.IniWriteValue("UserSign", "CONNECT_GUID", guid, TOAD_FrameworkInfomation.IniFilePath);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取解密卡口令的次数.
        /// </summary>
        /// <returns>
        /// 解密卡口令的次数.
        /// </returns>
        public static string GetKaPwdErrorCount(string cpcode)
        {
            string result = string.Empty;
            try
            {
                var ini = new IniFile();

                // The counter lives in a section named after cpcode, under the key ERROR_COUNT. It
                // is stored in plain text and returned as a string, so the caller must parse it.
                result = ini.IniReadValue(cpcode, "ERROR_COUNT", TOAD_FrameworkInfomation.IniFilePath);
            }
            catch
            {
                // A read failure is swallowed, and the caller gets the empty string it started
                // with.
                return result;
            }

            return result;
        }

        /// <summary>
        /// 设置解密卡口令的次数.
        /// </summary>
        /// <param name="count">解密卡口令的次数.</param>
        /// <returns>设置是否成功.</returns>
        public static bool SetKaPwdErrorCount(string cpcode, int count)
        {
            try
            {
                var ini = new IniFile();

                // The count is written as plain decimal text, matching what GetKaPwdErrorCount
                // returns.
                ini.IniWriteValue(cpcode, "ERROR_COUNT", count.ToString(), TOAD_FrameworkInfomation.IniFilePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion 载入/保存配置信息方法

        #region 操作配置信息方法,如判断ini文件的值,保存配置信息到ini文件,从ini文件载入配置信息等

        /// <summary>
        /// 读出 [UserSign] KakPWD 的值：口岸卡密码按 KEY 加密保存；解不开的是旧版本只按Base64保存的值，照旧读出，下次保存时改为加密保存
        /// </summary>
        public static string DecodeKakPWD(string value)
        {
            // Null and empty values are returned unchanged, so an unset password stays unset.
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                return BizFunction.DESDecrypst(value, TOAD_FrameworkInfomation.KEY);
            }
            catch (Exception)
            {
                return BizFunction.DecodeBase64(value);
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <returns>bool</returns>
        public static bool SaveConfiguration()
        {
            try
            {
                // The company block below is written through a fresh IniFile. The login triple
                // further down goes through SetConfigValue and the shared m_IniFile.
                var ini = new IniFile();

                // The company fields, schedule indexes and KAKL are rewritten only when
                // _HGDMIsDirty is set. Otherwise the ini keeps its existing values for all of
                // them.
                if (CfgEntity._HGDMIsDirty)
                {
                    // Each encrypted field follows the same rule: an empty in-memory value is
                    // written as an empty string, and anything else is DES-encrypted with KEY.
                    // This matches the non-empty check LoadConfiguration uses before decrypting.
                    if (string.IsNullOrEmpty(CfgEntity.HGDM))
                        ini.IniWriteValue("UserSign", "HGDM", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    else
                        ini.IniWriteValue("UserSign", "HGDM", BizFunction.DESEncrypt(CfgEntity.HGDM, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);

                    // KakPWD is always saved encrypted, so a value first read in the older Base64
                    // form is stored encrypted from this save onward.
                    if (string.IsNullOrEmpty(CfgEntity.KakPWD))
                        ini.IniWriteValue("UserSign", "KakPWD", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    else
                        ini.IniWriteValue("UserSign", "KakPWD", BizFunction.DESEncrypt(CfgEntity.KakPWD, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);

                    if (string.IsNullOrEmpty(CfgEntity.Code))
                    {
                        ini.IniWriteValue("UserSign", "Code", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    }
                    else
                        ini.IniWriteValue("UserSign", "Code", BizFunction.DESEncrypt(CfgEntity.Code, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);

                    if (string.IsNullOrEmpty(CfgEntity.CName))
                        ini.IniWriteValue("UserSign", "CName", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    else
                        ini.IniWriteValue("UserSign", "CName", BizFunction.DESEncrypt(CfgEntity.CName, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);

                    if (string.IsNullOrEmpty(CfgEntity.Phone))
                        ini.IniWriteValue("UserSign", "Phone", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    else
                        ini.IniWriteValue("UserSign", "Phone", BizFunction.DESEncrypt(CfgEntity.Phone, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);

                    if (string.IsNullOrEmpty(CfgEntity.SwCode))
                        ini.IniWriteValue("UserSign", "SwCode", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    else
                        ini.IniWriteValue("UserSign", "SwCode", BizFunction.DESEncrypt(CfgEntity.SwCode, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);

                    // These values are Base64-encoded only, the inverse of the decoding in
                    // LoadConfiguration. For example, true is written as the encoding of "True",
                    // which bool.TryParse accepts.
                    ini.IniWriteValue("UserSign", "AutoDown", BizFunction.EncodeBase64(CfgEntity.AutoDown.ToString()), TOAD_FrameworkInfomation.IniFilePath);

                    ini.IniWriteValue("UserSign", "DateIndex", BizFunction.EncodeBase64(CfgEntity.DateIndex.ToString()), TOAD_FrameworkInfomation.IniFilePath);
                    ini.IniWriteValue("UserSign", "TimeIndex", BizFunction.EncodeBase64(CfgEntity.TimeIndex.ToString()), TOAD_FrameworkInfomation.IniFilePath);
                    ini.IniWriteValue("UserSign", "DaysIndex", BizFunction.EncodeBase64(CfgEntity.DaysIndex.ToString()), TOAD_FrameworkInfomation.IniFilePath);

                    // ToString() is called on QYLX, UserGuid and QyId, so a null in any of them
                    // throws. The catch then returns false and _HGDMIsDirty stays set.
                    ini.IniWriteValue("UserSign", "QYLX", BizFunction.EncodeBase64(CfgEntity.QYLX.ToString()), TOAD_FrameworkInfomation.IniFilePath);
                    ini.IniWriteValue("UserSign", "GUID", BizFunction.EncodeBase64(CfgEntity.UserGuid.ToString()), TOAD_FrameworkInfomation.IniFilePath);
                    ini.IniWriteValue("UserSign", "QYGUID", BizFunction.EncodeBase64(CfgEntity.QyId.ToString()), TOAD_FrameworkInfomation.IniFilePath);

                    // KAKL is cleared whenever any of the six fields is empty. After that, Check
                    // can never succeed, because a 10-character substring never equals an empty
                    // Key.
                    if (string.IsNullOrEmpty(CfgEntity.HGDM) || string.IsNullOrEmpty(CfgEntity.Code) || string.IsNullOrEmpty(CfgEntity.QYLX)
                        || string.IsNullOrEmpty(CfgEntity.CName) || string.IsNullOrEmpty(CfgEntity.Phone) || string.IsNullOrEmpty(CfgEntity.SwCode))
                        ini.IniWriteValue("UserSign", "KAKL", string.Empty, TOAD_FrameworkInfomation.IniFilePath);
                    else
                    {
                        // The concatenation order HGDM, Code, CName, Phone, QYLX, SwCode must
                        // match the one in Check, or a freshly saved file fails verification. The
                        // hash needs at least 15 characters for Substring(5, 10).
                        string hash = BizFunction.StringToMD5Hash(CfgEntity.HGDM + CfgEntity.Code + CfgEntity.CName + CfgEntity.Phone + CfgEntity.QYLX + CfgEntity.SwCode, 0);
                        // Only the 10 characters from position 5 are kept, and they are
                        // DES-encrypted before being written. LoadConfiguration decrypts them into
                        // CfgEntity.Key.
                        ini.IniWriteValue("UserSign", "KAKL", BizFunction.DESEncrypt(hash.Substring(5, 10), TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);
                    }
                }

                // 登录用户：用户名、密码、令牌（退出登录时写回空值）
                SetConfigValue("UserSign", "UserName", CfgEntity.UserName);
                // These three are written on every save, whether or not the dirty flag is set.
                // SetConfigValue skips any key whose stored value already matches, and writes
                // empty strings when the values are cleared.
                SetConfigValue("UserSign", "Password", CfgEntity.password);
                SetConfigValue("UserSign", "Token", CfgEntity.token);

                // The log file name is recomputed from the current HGDM, so a code changed or
                // cleared since loading is reflected in the name.
                Logger.Writer.File = TOAD_FrameworkInfomation.LogPath + (string.IsNullOrEmpty(CfgEntity.HGDM) ? "" : CfgEntity.HGDM + "_") + DateTime.Now.ToString("yyyyMMdd") + ".log";
            }
            catch (Exception ex)
            {
                // On failure, writes made before the exception stay in the ini file, and the dirty
                // flag is left set so the next save rewrites the whole block.
                Logger.Writer.Error(ex.ToString());
                return false;
            }

            // The flag is cleared only after every write succeeded.
            CfgEntity._HGDMIsDirty = false;

            return true;
        }

        /// <summary>
        /// 检查配置文件是否正确
        /// </summary>
        /// <returns>是否通过验证</returns>
        public static bool Check()
        {
            try
            {
                // This recomputes the same hash slice SaveConfiguration stores in KAKL and
                // compares it with CfgEntity.Key as decrypted at load. A change to any of the six
                // fields in memory makes the check fail until the next save. A hash shorter than
                // 15 characters throws, which is caught and reported as false.
                if (BizFunction.StringToMD5Hash(CfgEntity.HGDM + CfgEntity.Code + CfgEntity.CName + CfgEntity.Phone + CfgEntity.QYLX + CfgEntity.SwCode, 0).Substring(5, 10) == CfgEntity.Key)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception counts as a failed check.
                Logger.Writer.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取企业临时信息
        /// </summary>
        /// <param name="key">键</param>
        /// <returns>企业临时信息</returns>
        public static string GetCompTempInfo(string key)
        {
            try
            {
                // CompanyTemp values use the same DES encryption as the UserSign login triple,
                // through GetConfigValue.
                return GetConfigValue("CompanyTemp", key);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// 设置企业临时信息
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public static bool SetCompTempInfo(string key, string value)
        {
            try
            {
                // Writing an empty or null value stores an empty string, and an unchanged value is
                // not rewritten.
                SetConfigValue("CompanyTemp", key, value);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取企业临时信息
        /// </summary>
        /// <returns>
        /// 企业临时信息
        /// </returns>
        public static ConfigEntity GetCompTempInfos()
        {
            try
            {
                // This builds a separate ConfigEntity and leaves CfgEntity untouched. Fields not
                // read here keep their defaults.
                ConfigEntity cfgEntity = new ConfigEntity();
                cfgEntity.CName = GetConfigValue("CompanyTemp", "CName");
                cfgEntity.Code = GetConfigValue("CompanyTemp", "CompanyCode");
                // The key names here must match those written by the four-argument
                // SetCompTempInfo, for example CompanyCode, which maps to Code. CName, Phone and
                // UserName are only set through SetCompTempInfo(key, value).
                cfgEntity.NsrdjNo = GetConfigValue("CompanyTemp", "NsrdjNo");
                cfgEntity.HGDM = GetConfigValue("CompanyTemp", "HGDM");
                cfgEntity.Phone = GetConfigValue("CompanyTemp", "Phone");
                cfgEntity.UserName = GetConfigValue("CompanyTemp", "UserName");
                cfgEntity.SwCode = GetConfigValue("CompanyTemp", "SwCode");

                return cfgEntity;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// 设置企业临时信息
        /// </summary>
        /// <param name="shxyNo">社会信用代码</param>
        /// <param name="nsrdjNo">纳税人登记号</param>
        /// <param name="hgdm">海关代码</param>
        /// <param name="ssd">税务机关代码</param>
        public static bool SetCompTempInfo(string shxyNo, string nsrdjNo, string hgdm, string ssd)
        {
            try
            {
                // Each write is separate, so an exception part way through leaves the earlier keys
                // already updated.
                SetConfigValue("CompanyTemp", "CompanyCode", shxyNo);
                SetConfigValue("CompanyTemp", "NsrdjNo", nsrdjNo);
                SetConfigValue("CompanyTemp", "HGDM", hgdm);
                SetConfigValue("CompanyTemp", "SwCode", ssd);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one DES-encrypted value through the shared m_IniFile. Null and empty are both
        /// stored as an empty string.
        /// </summary>
        private static void SetConfigValue(string section, string key, string value)
        {
            // The stored value is decrypted and compared first, so saving an unchanged value does
            // not touch the file. A null value never equals the returned string, so it always goes
            // on to write an empty string.
            if (GetConfigValue(section, key).Equals(value))
                return;

            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }
            else
                value = BizFunction.DESEncrypt(value, TOAD_FrameworkInfomation.KEY);
            m_IniFile.IniWriteValue(section, key, value, TOAD_FrameworkInfomation.IniFilePath);
        }

        /// <summary>
        /// Reads one value through the shared m_IniFile and DES-decrypts it. An empty stored value
        /// gives string.Empty without attempting decryption.
        /// </summary>
        private static string GetConfigValue(string section, string key)
        {
            string value = m_IniFile.IniReadValue(section, key, TOAD_FrameworkInfomation.IniFilePath);

            if (!string.IsNullOrEmpty(value))
            {
                return BizFunction.DESDecrypst(value, TOAD_FrameworkInfomation.KEY);
            }
            else
                return string.Empty;
        }

        #endregion 操作配置信息方法,如判断ini文件的值,保存配置信息到ini文件,从ini文件载入配置信息等

        #region 静态构造器

        /// <summary>
        /// 静态构造器
        /// </summary>
        static ConfigurationInfo()
        {
            // CfgEntity and m_IniFile are created here, before any static member is used, so the
            // load and save paths start with non-null objects.
            CfgEntity = new ConfigEntity();
            m_IniFile = new IniFile();
        }
        /// <summary>
        /// HGDM and KakPWD read from the in-memory CfgEntity, so they reflect the last load or any
        /// later change in memory, not the ini file.
        /// </summary>
        public static string HGDM
        {
            get { return CfgEntity.HGDM; }
        }

        public static string KakPWD
        {
            get { return CfgEntity.KakPWD; }
        }

        #endregion 静态构造器

        #region 实体

        /// <summary>
        /// This is a public, mutable field shared by every method in this class. LoadConfiguration
        /// fills it, SaveConfiguration and Check read it, and replacing it discards the loaded
        /// settings.
        /// </summary>
        public static ConfigEntity CfgEntity;

        /// <summary>
        /// [CompanyTemp] 中的键名
        /// </summary>
        public static class CompTemp
        {
            /// <summary>
            /// 定制版本名（升级检查按此筛选，空为 Default）
            /// </summary>
            public const string SystemCustom = "SystemCustom";
        }

        #endregion 实体
    }
}
