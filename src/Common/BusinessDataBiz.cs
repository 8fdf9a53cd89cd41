/*
 * Static helpers for a client that checks a registration serial through a remote query, counts and
 * trims bgd XML documents keyed by fpdm and fphx values, works out scheduled download and check
 * times, validates phone input, sends a verification-code request and builds signed request
 * headers. CheckZcsq records the serial result in the shared TOAD_FrameworkInfomation state, and
 * IsCheckSerial reads that state to decide whether another check is due. GetBgdNoList and
 * GetUploadBgdNoList build the same line key: the fpdm text plus the fphx text padded to three
 * digits. The schedule helpers share one encoding: dateIndex 0 is daily, 1 to 7 a day of the week,
 * and 8 and up a day of the month equal to dateIndex minus 7. Most methods log exceptions and
 * return false, zero or an empty result instead of throwing.
 */
namespace IXTATIX.Client.Common
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Aliyun.OpenServices.OpenStorageService;
    using IXTATIX.Client.Log;

    public partial class BusinessDataBiz
    {
        private static OssClient ossClient;
        public const int ConnectTimeOut = 0x4e20;
        private static WebProxy wp;

        /// <summary>
        /// The leading backslash makes the library path resolve from the root of the current drive.
        /// The result comes back as a raw pointer for the caller to marshal.
        /// </summary>
        [DllImport(@"\IXTATIXOnlineAssistant\dll\COption.dll", CallingConvention=CallingConvention.StdCall)]
        private static extern IntPtr Crypt_Str(string lpszSource, int iAlgID);

        /// <summary>
        /// Queries the serial with the social credit code when one is given, otherwise with
        /// nsrdj_no. A 200 reply sets the shared flag and stamps the time. Any other code clears
        /// the flag. An exception returns false but leaves the shared flag and timestamp unchanged.
        /// </summary>
        public static bool CheckZcsq(string cpcode, string nsrdj_no, string shxy_no, string qylx)
        {
            string str;
            bool flag;
            try
            {
                CompactPostRes res;
                str = nsrdj_no;
                if (!string.IsNullOrEmpty(shxy_no))
                {
                    str = shxy_no;
                }
                res = ClientQuerySerial(cpcode, str, qylx, string.Empty, string.Empty, "1", "1");
                if (res.code == 200)
                {
                    TOAD_FrameworkInfomation.Serial_no_flag = true;
                    TOAD_FrameworkInfomation.Serial_no_lasttime = DateTime.Now;
                }
                else
                {
                    Logger.Writer.Error(res.msg);
                    TOAD_FrameworkInfomation.Serial_no_flag = false;
                }
                flag = TOAD_FrameworkInfomation.Serial_no_flag;
            }
            catch (Exception exception)
            {
                Logger.Writer.Error(exception.ToString());
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Compares calendar dates only. A success at 23:59 yesterday makes a check due at 00:01
        /// today. A success earlier today does not. A last-success date later than today gives a
        /// negative span and returns false.
        /// </summary>
        public static bool IsCheckSerial()
        {
            DateTime time;
            if (!TOAD_FrameworkInfomation.Serial_no_flag)
            {
                return true;
            }
            time = DateTime.Now;
            TimeSpan span = time.Date - TOAD_FrameworkInfomation.Serial_no_lasttime.Date;
            return span.TotalDays > 0.0;
        }

        public static void GetBgdNumInfo(List<string> bgdXmlList, ref int bgdCount, ref int bgdRowCount)
        {
            bgdCount = 0;
            bgdRowCount = 0;
            try
            {
                foreach (string str in bgdXmlList)
                {
                    // Counts literal occurrences by how much the text shrinks. Two "<fpdm>" tags
                    // remove 12 characters, and 12 / 6 gives 2. A null list entry throws, and both
                    // totals are reset to 0.
                    bgdCount += (str.Length - str.Replace("<fpdm>", "").Length) / "<fpdm>".Length;
                    bgdRowCount += (str.Length - str.Replace("<fphx>", "").Length) / "<fphx>".Length;
                }
            }
            catch (Exception exception)
            {
                Logger.Writer.Error(exception.ToString());
                bgdCount = 0;
                bgdRowCount = 0;
            }
        }

        public static List<BgdNoEntity> GetBgdNoList(List<string> bgdXmlList)
        {
            List<BgdNoEntity> list = new List<BgdNoEntity>();
            try
            {
                foreach (string str in bgdXmlList)
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(str);
                    foreach (XmlNode node in document.SelectNodes("//fpdm"))
                    {
                        // fphx lines are read from the fpdm node's grandparent, while ljrq is read
                        // from its parent. For fpdm "123" and fphx "7", the key is "123007".
                        foreach (XmlNode lineNode in node.ParentNode.ParentNode.SelectNodes("fphx"))
                        {
                            BgdNoEntity item = new BgdNoEntity {
                                bgdNo = node.InnerText + lineNode.InnerText.PadLeft(3, '0'),
                                ljDate = node.ParentNode.SelectSingleNode("ljrq").InnerText
                            };
                            list.Add(item);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Writer.Error(exception.ToString());
                // A failure in any document, such as malformed XML or a missing ljrq node,
                // discards all keys collected so far.
                list = new List<BgdNoEntity>();
            }
            return list;
        }

        /// <summary>
        /// count is a budget shared across all documents. Only lines whose key is not in existList
        /// use it up. Each such line is kept while the budget lasts and removed once it reaches 0.
        /// Lines already in existList are always kept. With count 2 and three new lines, the first
        /// two stay and the third is removed.
        /// </summary>
        public static List<string> GetUploadBgdNoList(List<string> bgdXmlList, List<string> existList, int count)
        {
            List<string> list = new List<string>();
            try
            {
                foreach (string str in bgdXmlList)
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(str);
                    foreach (XmlNode node in document.SelectNodes("//fpdm"))
                    {
                        XmlNodeList lineNodes = node.ParentNode.ParentNode.SelectNodes("fphx");
                        if (lineNodes.Count > 0)
                        {
                            foreach (XmlNode lineNode in lineNodes)
                            {
                                if (!existList.Contains(node.InnerText + lineNode.InnerText.PadLeft(3, '0')))
                                {
                                    if (count > 0)
                                    {
                                        count--;
                                    }
                                    else
                                    {
                                        // Removes the line itself, then its group once no
                                        // lines (fphx) remain in it.
                                        lineNode.ParentNode.RemoveChild(lineNode);
                                        if (node.ParentNode.ParentNode.SelectNodes("fphx").Count == 0)
                                        {
                                            node.ParentNode.ParentNode.ParentNode.RemoveChild(node.ParentNode.ParentNode);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Documents left with no fpdm node after trimming are dropped. The others are
                    // returned as re-serialized XML, not as the original strings.
                    if (document.SelectNodes("//fpdm").Count > 0)
                    {
                        list.Add(document.InnerXml);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Writer.Error(exception.ToString());
                list = new List<string>();
            }
            return list;
        }

        /// <summary>
        /// Saturday and Sunday always give false. Otherwise the result is true on the scheduled day
        /// when timeIndex is 19 or more, or on the weekday before it when timeIndex is 1 to 9.
        /// Example: dateIndex 10 (month day 3) with timeIndex 5 is true on a weekday falling on day
        /// 2. With timeIndex 20 it is true on day 3.
        /// </summary>
        public static bool IsCheckKakState(DateTime checkDate, int dateIndex, int timeIndex)
        {
            bool flag;
            try
            {
                DayOfWeek dayOfWeek = checkDate.DayOfWeek;
                bool lateHour = timeIndex >= 0x13;
                bool earlyHour = (timeIndex >= 1) && (timeIndex <= 9);
                // DayOfWeek runs from Sunday 0 to Saturday 6, so a weekly match compares the cast
                // value straight to dateIndex.
                bool weekly = (dateIndex >= 1) && (dateIndex <= 7);
                bool monthly = dateIndex >= 8;
                if ((dayOfWeek == DayOfWeek.Saturday) || (dayOfWeek == DayOfWeek.Sunday))
                {
                    flag = false;
                }
                else if ((dateIndex == 0) && (lateHour || earlyHour))
                {
                    flag = true;
                }
                else if (weekly && (((int) dayOfWeek) == dateIndex) && lateHour)
                {
                    flag = true;
                }
                else if (monthly && (checkDate.Day == (dateIndex - 7)) && lateHour)
                {
                    flag = true;
                }
                else if (dayOfWeek == DayOfWeek.Friday)
                {
                    if ((dateIndex == 1) && earlyHour)
                    {
                        flag = true;
                    }
                    else if ((dateIndex == 6) || (dateIndex == 7))
                    {
                        flag = true;
                    }
                    else if (monthly && ((checkDate.AddDays(1.0).Day == (dateIndex - 7)) || (checkDate.AddDays(2.0).Day == (dateIndex - 7))))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = monthly && (checkDate.AddDays(3.0).Day == (dateIndex - 7)) && earlyHour;
                    }
                }
                else if (weekly && (((int) dayOfWeek) == (dateIndex - 1)) && earlyHour)
                {
                    flag = true;
                }
                else
                {
                    flag = monthly && (checkDate.Day == (dateIndex - 8)) && earlyHour;
                }
            }
            catch (Exception exception)
            {
                // AddDays near DateTime.MaxValue throws, which lands here and returns false.
                Logger.Writer.Error(exception.ToString());
                flag = false;
            }
            return flag;
        }

        public static bool IsMobilePhone(string input)
        {
            // Matches 11 digits that start with 1 followed by 3 to 9. A null input makes
            // Regex.IsMatch throw, since no exception is caught here.
            return new Regex(@"^[1][3-9]\d{9}$").IsMatch(input);
        }

        public static bool IsMobileYZM(string input)
        {
            return new Regex(@"^\d{6}$").IsMatch(input);
        }

        /// <summary>
        /// The result is always strictly after checkDate. Example: Wednesday 10:00 with dateIndex 1
        /// and timeIndex 11 gives Wednesday 10:00, which is not later, so the loop advances to
        /// Monday 10:00 next week.
        /// </summary>
        public static DateTime GetNextAutoDownTime(DateTime checkDate, int dateIndex, int timeIndex)
        {
            // timeIndex is one based, so timeIndex 9 gives 08:00; timeIndex above 24 makes the
            // constructor throw.
            // 未设置下载时间（timeIndex 0，如新的 ini）：没有下次下载时间
            if (timeIndex <= 0)
            {
                return DateTime.MaxValue;
            }
            DateTime checkTime = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, timeIndex - 1, 0, 0);
            if (dateIndex == 0)
            {
                if (checkTime <= checkDate)
                {
                    checkTime = checkTime.AddDays(1.0);
                }
            }
            else if ((dateIndex >= 1) && (dateIndex <= 7))
            {
                // dateIndex 7 stands for Sunday, which DayOfWeek numbers 0.
                int weekDay = (dateIndex == 7) ? 0 : dateIndex;
                while ((checkTime <= checkDate) || (((int) checkTime.DayOfWeek) != weekDay))
                {
                    checkTime = checkTime.AddDays(1.0);
                }
            }
            else
            {
                // A month day that some months lack, such as 31, is reached by skipping those
                // months one day at a time.
                while ((checkTime <= checkDate) || (checkTime.Day != (dateIndex - 7)))
                {
                    checkTime = checkTime.AddDays(1.0);
                }
            }
            return checkTime;
        }

        /// <summary>
        /// Unlike IsCheckKakState, this checks the date only. A negative dateIndex falls through to
        /// the month-day comparison.
        /// </summary>
        public static bool IsStartDownBgd(DateTime checkDate, int dateIndex)
        {
            if (dateIndex == 0)
            {
                return true;
            }
            if ((dateIndex >= 1) && (dateIndex <= 7))
            {
                if (dateIndex == 7)
                {
                    return checkDate.DayOfWeek == DayOfWeek.Sunday;
                }
                return ((int) checkDate.DayOfWeek) == dateIndex;
            }
            return (dateIndex - 7) == checkDate.Day;
        }

        public static DateTime GetNextCheckKakTime(DateTime checkDate)
        {
            // The next 17:00 that is strictly after checkDate. At exactly 17:00 the result is
            // 17:00 the next day.
            DateTime d = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, 0x11, 0, 0);
            if (d <= checkDate)
            {
                d = d.AddDays(1.0);
            }
            return d;
        }

        public static bool SendMessage(string phone)
        {
            string body;
            try
            {
                string md5 = GetMD5();
                if (string.IsNullOrEmpty(md5))
                {
                    return false;
                }
                body = GetSendYZMString(phone, md5);
                CompactPostRes req = new CompactPostRes();
                // req is passed by ref, and its code is read after the call. An empty response
                // counts as failure before the code is examined. Success here is code 0, unlike
                // the 200 that CheckZcsq expects.
                if (string.IsNullOrEmpty(HttpPost(GetMonitor(), body, ref req)))
                {
                    return false;
                }
                return req.code == 0;
            }
            catch (Exception exception)
            {
                Logger.Writer.Error(exception.ToString());
                return false;
            }
        }

        [DllImport(@"shfolder.dll", CharSet=CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);
        [DllImport(@"EportCrypto.dll")]
        private static extern IntPtr dataDecrypt2(string sourceData, string password);
        [DllImport(@"SPSecureAPI.dll")]
        private static extern IntPtr SpcGetErrMsg(int code);

        /// <summary>
        /// The signature value built from uuid and param is URL-encoded in UTF-8 and then placed,
        /// together with the Content-Type, into a second BuildSigPostParam call. Its result is the
        /// returned header text. On failure an empty string is returned.
        /// </summary>
        private static string GetSignHeader(string param, string uuid)
        {
            string str = "";
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
                dictionary.Add("uuid", uuid);
                dictionary.Add("param", param);
                string str2 = BuildSigPostParam(dictionary);
                str2 = urlEncode(str2, Encoding.UTF8);
                dictionary2.Add("Pinter-Sign", str2);
                dictionary2.Add("Content-Type", @"application/x-www-form-urlencoded;charset=utf-8");
                str = BuildSigPostParam(dictionary2);
            }
            catch (Exception exception)
            {
                Logger.Writer.Error(exception.ToString());
                str = "";
            }
            return str;
        }
    }
}
