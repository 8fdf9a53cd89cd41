/*
 * Small helpers for logging, configuration and formatting. GetSWFWConfigInfo reads the add
 * elements of appSettings whose key starts with the prefix and maps the remaining key suffixes
 * onto an SWFW_Constance. A missing file gives an item whose fields are all unset.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXTATIX.Client.Log;
using Newtonsoft.Json;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// 记录方法的错误信息
        /// </summary>
        public static void WriteErrorLog(string methodName, string message)
        {
            Logger.Writer.Error(methodName + "：" + message);
        }

        /// <summary>
        /// 读取配置文件 appSettings 中以 prefix 开头的服务配置项（无配置文件时各项为空）
        /// </summary>
        public static SWFW_Constance GetSWFWConfigInfo(string prefix, string configPath)
        {
            var item = new SWFW_Constance();
            if (!File.Exists(configPath))
            {
                return item;
            }
            // The prefix is cut off each key; for example, with prefix "X_" the key "X_Code"
            // becomes "Code". Two keys with the same suffix make ToDictionary throw, and a missing
            // value attribute stores null.
            var settings = XDocument.Load(configPath).Descendants("appSettings").Elements("add")
                .Where(e => ((string)e.Attribute("key") ?? string.Empty).StartsWith(prefix))
                .ToDictionary(e => ((string)e.Attribute("key")).Substring(prefix.Length), e => (string)e.Attribute("value"));
            settings.TryGetValue("Code", out string code);
            settings.TryGetValue("KakPWD", out string kakPwd);
            settings.TryGetValue("QYLX", out string qylx);
            settings.TryGetValue("HGDM", out string hgdm);
            settings.TryGetValue("ServiceStartTime", out string startTime);
            item.Code = code;
            item.KakPWD = kakPwd;
            item.QYLX = qylx;
            item.HGDM = hgdm;
            // A missing or non-numeric value becomes 0.
            item.ServiceStartTime = int.TryParse(startTime, out int minutes) ? minutes : 0;
            return item;
        }

        /// <summary>
        /// 中文星期，如"星期一"
        /// </summary>
        public static string ConvertDateToChinese(DateTime date)
        {
            // DayOfWeek counts from Sunday as 0, so Sunday picks 日 and Wednesday (3) picks 三.
            return "星期" + "日一二三四五六"[(int)date.DayOfWeek];
        }

        /// <summary>
        /// 对象的 JSON 文本
        /// </summary>
        public static string ToSering<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
