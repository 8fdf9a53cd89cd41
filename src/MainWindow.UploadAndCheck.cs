/*
 * Uploads customs declaration files to a web service and reports the result, schedules the
 * automatic declaration run with a shared timer, extracts zip archives, and starts the password
 * check on a background thread. HnBGD_UP takes COMMAND, CODE and MSG from the given expand or the
 * shared BGD_Up_Expand, reports declaration numbers when CODE is "200", and calls BgdUpWebService
 * only when the check and remote flags allow it. Its finally block resets shared
 * TOAD_FrameworkInfomation flags and may re-arm the timer through KakAutoDown. BackHnButton_Click
 * sets KakPWD_Agin and KakPWD before Check sets IsCheckState and runs SubCheck.
 */
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Web.Services;
using IXTATIX.Client.Common;
using IXTATIX.Client.Service;
using System.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.IO.Compression;
using System.Data;
using System.Timers;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using System.Windows.Interop;
using IXTATIX.Client.Log;
using System.Windows.Resources;
using System.Linq.Expressions;
using System.Data.OleDb;
using System.ComponentModel.Design;

namespace IXTATIX.Client
{
    public partial class MainWindow : MetroWindow, INotifyPropertyChanged
    {
        #region [公共方法区(无页面操作)]

        /// <summary>
        /// 电子税务局报关单功能
        /// </summary>
        /// <param name="strImportPath">报关单导入文件路径</param>
        /// <param name="expand">当传入为NULL的时候，取BGD_Up_Expand</param>
        /// <param name="bgdFileName">报关单对应的记录行，为NULL的时候取本次下载的记录行</param>
        /// <returns>关务系统已录入报关单</returns>
        private bool HnBGD_UP(List<string> strImportPath, IXTATIX.Client.Service.Expand expand = null, List<string> bgdFileName = null)
        {
            // Filled by GetBgdNumInfo below; every result or error message in this method is
            // written only when it is above zero, and it also feeds the batch progress value.
            int importCount = 0;
            // Becomes true only when RTN_CODE is "2000" and the first Data row has BINPUTFLAG
            // "2000"; every other path, including an exception, returns false.
            bool uploaded = false;

            string COMMAND = string.Empty;

            string CODE = string.Empty;
            string MSG = string.Empty;
            // These locals are set before the try, so the finally block can still read COMMAND and
            // MSG after a failure.
            if (expand != null)
            {
                COMMAND = expand.COMMAND;
                CODE = expand.CODE;
                MSG = expand.MSG;
            }
            else
            {
                COMMAND = IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.COMMAND;
                CODE = IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.CODE;
                MSG = IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand.MSG;
            }

            try
            {
                IniFile ini = new IniFile();
                int newCount = 0;
                // Fills importCount and newCount by ref from the import paths; they are logged
                // below as the imported and not imported counts.
                BusinessDataBiz.GetBgdNumInfo(strImportPath, ref importCount, ref newCount);
                // Only a CODE of "200" reports the declaration numbers to the server and replaces
                // FILE on the Expand that will be sent.
                if (CODE.Equals(200.ToString()))
                {
                    //写服务器，标记文件已导入
                    BusinessDataBiz.SerialUploadBgdNo((expand ?? TOAD_FrameworkInfomation.BGD_Up_Expand).CPCODE, ConfigurationInfo.CfgEntity.Code, ConfigInfo.Phone, ConfigInfo.UserGuid, BusinessDataBiz.GetBgdNoList(strImportPath), strImportPath, bgdFileName ?? downloadRecords);
                    List<String> strFileBgdNoList = new List<string>();
                    // Each path becomes Base64 of its UTF-8 bytes, so the list keeps the input
                    // order; for example "a.xml" becomes "YS54bWw=".
                    foreach (String strPath in strImportPath)
                    {
                        string base64String = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strPath));
                        strFileBgdNoList.Add(base64String);
                    }
                    (expand ?? IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Expand).FILE = strFileBgdNoList;
                }
                // Checked case by case: while IsCheckState is true the upload never runs; a remote
                // request runs whatever CODE is; a local request runs only when CODE is "200".
                bool isShowSuccBox = false;
                if (!IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState && IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate)
                {
                    isShowSuccBox = true;
                }
                if (!IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState && !IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate)
                {
                    if (CODE.Equals(200.ToString()))
                    {
                        isShowSuccBox = true;
                    }

                }
                // Returning here still runs the finally block, so the shared flags are reset and
                // the timer may be re-armed.
                if (!isShowSuccBox)
                {
                    Write(string.Format("代理客户端MainWindow-自动升级组件开关：{0},{1}请求：{2}-该请求是否远程操作：{3}", IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState.ToString(), MSG, COMMAND, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate.ToString()), LogLevel.Warn, false);
                    return uploaded;
                }

                Write("正在启动报关单上传关务系统", LogLevel.Info, false);
                BgdUpWebService service = new BgdUpWebService();
                JObject jsonObject = new JObject();
                // With no expand the shared BGD_Up_Expand is sent, including the FILE list it may
                // have just received.
                if (expand == null)//正常报关单功能，评估报关单导入功能
                {
                    jsonObject = service.BGD_UP(TOAD_FrameworkInfomation.BGD_Up_Expand);
                }
                else//如果存在expand，均为批量报关单功能
                {
                    jsonObject = service.BGD_UP(expand);
                }

                // The reply is nested JSON: BGD_UPResult holds an object whose DATA_MODEL.Response
                // becomes RtnStatusInfo and whose MSG holds a Data array; a missing key throws and
                // ends in the catch.
                jsonObject = JObject.Parse(jsonObject["BGD_UPResult"].ToString());
                IXTATIX.Client.Service.RtnStatusInfo status = JsonConvert.DeserializeObject<IXTATIX.Client.Service.RtnStatusInfo>(JObject.Parse(jsonObject["DATA_MODEL"].ToString())["Response"].ToString());

                if (status.RTN_CODE == "2000")
                {

                    jsonObject = JObject.Parse(jsonObject["MSG"].ToString());
                    JArray jarray = JArray.Parse(jsonObject["Data"].ToString());
                    // An empty Data array leaves uploaded false and writes no message.
                    if (jarray.Count > 0)
                    {
                        jsonObject = JObject.Parse(jarray[0].ToString());
                        // Only the first row of Data is checked.
                        if ("2000".Equals(jsonObject["BINPUTFLAG"].ToString()))
                        {
                            uploaded = true;
                            //批量报关单-前置：批量上传进度条
                            if (!IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState)
                            {
                                // Progress bars are set only for the automatic and post commands.
                                if (COMMAND.Equals(TOAD_FrameworkInfomation.BgdInterfaceCommandAuto) || COMMAND.Equals(TOAD_FrameworkInfomation.BgdInterfaceCommandPost))
                                {
                                    // Invoke runs synchronously on the UI thread, so these values
                                    // are set before the finally block switches the bars back to
                                    // indeterminate.
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        BgdProgressBar.IsIndeterminate = false;
                                        DocProgressBar.IsIndeterminate = false;
                                        // nCount is the count of records before this file; with
                                        // RecordNum 4 and importCount 3, nCount is 1 and the bar
                                        // is (1 + 1) / 4 * 100 = 50.
                                        int nCount = RecordNum - importCount;
                                        BgdProgressBar.Maximum = 100;
                                        DocProgressBar.Maximum = 100;
                                        DocProgressBar.Value = 25;
                                        BgdProgressBar.Value = Convert.ToDouble((nCount + 1.0) / RecordNum) * 100;
                                        string[] strMsg = { };
                                        // Splitting on backslash and taking the last piece shows
                                        // only the file name of the first path.
                                        strMsg = strImportPath[0].ToString().Split('\\');
                                        int nLength = strMsg.Length;
                                        ProgressInfoText = strMsg[nLength - 1];
                                        TabControlEnable = false;
                                        DownLoading = System.Windows.Visibility.Visible;
                                    }));
                                }
                            }
                            //批量报关单-原有：成功导入N笔记录提示信息
                            if (importCount > 0)
                            {
                                // The same text goes to the log and, with a colour, to the
                                // operation panel.
                                Write(string.Format("成功导入{0}笔记录，未导入{1}笔记录", importCount.ToString(), newCount.ToString()), LogLevel.Info, false);
                                Write(string.Format("成功导入{0}笔记录，未导入{1}笔记录", importCount.ToString(), newCount.ToString()), Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.IMP_LEVEL_COLOR, false);
                            }

                        }
                        else//KO，未输入报关单
                        {
                            // The service's SERR_MSG from the first row explains why the
                            // declaration was not imported.
                            if (importCount > 0)
                            {
                                Write("" + jsonObject["SERR_MSG"].ToString(), LogLevel.Info, false);
                                Write("" + jsonObject["SERR_MSG"].ToString(), Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                            }
                        }
                    }
                }
                else
                {
                    //KO，提示错误信息
                    if (importCount > 0)
                    {
                        // RTN_MSG comes from the status returned with a code other than "2000".
                        Write("" + status.RTN_MSG, LogLevel.Info, false);
                        Write("" + status.RTN_MSG, Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                    }
                }
            }
            catch (Exception ex)
            {
                //KO，提示错误信息
                if (importCount > 0)
                {
                    // Any failure from the service call or JSON parsing lands here; the full
                    // exception is logged and an error reporter is shown.
                    Write("网页获取报关单失败", LogLevel.Info, false);
                    Write("网页获取报关单失败", Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.ERR_LEVEL_COLOR, false);
                }
                IXTATIX.Client.Log.Logger.Writer.Error(ex.ToString());
                MakeSuggestion.ShowErrorReporter("网页获取报关单失败");
            }
            finally
            {

                // Bars return to indeterminate only when MSG is "处理成功".
                if (!IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState && MSG.Equals("处理成功"))
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        BgdProgressBar.IsIndeterminate = true;
                        DocProgressBar.IsIndeterminate = true;
                    }));
                }
                // Only a local, automatic run with AutoDown on re-arms the schedule; passing false
                // skips the one-second immediate run in KakAutoDown.
                if (!IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState && !IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate && ConfigInfo.AutoDown && COMMAND.Equals(TOAD_FrameworkInfomation.BgdInterfaceCommandAuto))
                {
                    KakAutoDown(false);
                }

                // These shared flags are reset on every exit, so the next check or upload starts
                // without the last password or check state.
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.KakPWD = string.Empty;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState = false;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate = false;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsQuerying = false;
                // Empty MSG leaves RemoteOperating as it is.
                if (!string.IsNullOrEmpty(MSG))
                {
                    //如果状态不属于如下状态，即是返回客户端动作，则将远程调用锁定转为空闲，否则，是返回操作动作状态，则保留远程调用锁定状态
                    if (!("处理成功" + TOAD_RemoteResult.客户端无此功能.ToString() + "处理成功" + TOAD_RemoteResult.客户端繁忙.ToString() + "处理成功").Contains("处理成功" + MSG + "处理成功"))
                    {
                        IXTATIX.Client.Common.TOAD_FrameworkInfomation.RemoteOperating = false;
                    }
                }
                // A result reported before the queue thread starts (serial check failed) also ends
                // the scheduled download.
                IsInFlag = false;
                // The tab control and download overlay are restored on every path, even after a
                // failure.
                TabControlEnable = true;
                DownLoading = System.Windows.Visibility.Collapsed;
            }
            return uploaded;
        }

        #endregion

        #region [公共方法区(含页面操作)]

        /// <summary>
        /// 配置客户端定时升级
        /// </summary>
        private void Btn_KakVerUpdate()
        {
            try
            {
                //业务系统配置文件路径
                IniFile ini = new IniFile();
                // Stores AutoVerCode in upper case under key HnKakFileMd5 in the SystemCode
                // section of the ini file at IniFilePath; a failure is only logged, with no
                // message to the user.
                ini.IniWriteValue(TOAD_FrameworkInfomation.SystemCode, "HnKakFileMd5", ConfigInfo.AutoVerCode.ToUpper(), TOAD_FrameworkInfomation.IniFilePath);

                Write("成功升级报关单组件", Common.LogLevel.Operate, IXTATIX.Client.Common.TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);

            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 根据情况设置报关单自动升级定时器
        /// </summary>
        private void KakAutoDown(bool isBtn)
        {
            // The timer lives in a shared static field, so any old one is stopped and disposed
            // before a new one replaces it.
            try
            {
                //若存在定时器，则关闭
                TimerStop();
                // A button press with no download hour on a download day runs the download once,
                // about one second later.
                if (isBtn && ConfigInfo.TimeIndex == 0 && IsStartDownBgd(DateTime.Now, ConfigInfo.DateIndex))
                {
                    //初始化定时器，1秒后执行一次升级
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer = new System.Timers.Timer();
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so
                    // BgdUpTimer_Elapsed does not run on the UI thread.
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = 1000;
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Elapsed += new ElapsedEventHandler(BgdUpTimer_Elapsed);
                    //开始计时
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled = true;
                    return;
                }

                // A TimeIndex of zero or less means no scheduled hour, so the timer stays stopped.
                if (ConfigInfo.TimeIndex <= 0)
                {
                    TimerStop();
                    return;
                }

                // The next run time comes from the configured day choice and hour choice.
                DateTime tNext = GetNextAutoDownTime(DateTime.Now, ConfigInfo.DateIndex, ConfigInfo.TimeIndex);

                // The interval is the milliseconds until tNext; at 08:00 with tNext 09:30 it is
                // 5,400,000. If tNext is not after now, setting Interval throws and the catch only
                // logs it.
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer = new System.Timers.Timer();//初始化定时器
                //设置报关单自动升级定时器的时间间隔,毫秒
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = (tNext - DateTime.Now).TotalMilliseconds;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Elapsed += new ElapsedEventHandler(BgdUpTimer_Elapsed);
                //开始计时
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled = true;
            }
            catch (Exception ex)
            {
                //向日志控制台输出错误信息
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        private void TimerStop()
        {
            try
            {
                // The field still refers to the disposed timer afterwards; KakAutoDown always
                // assigns a new instance before enabling one.
                if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer != null)
                {
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled = false;
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Close();
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_Timer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 停止报关单验证密码预备时间定时器
        /// </summary>
        private void StopKak_Check_AutoBefore_Timer()
        {
            try
            {
                // Same stop-close-dispose pattern as TimerStop, for the password preparation
                // timer.
                if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer != null)
                {
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Enabled = false;
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Close();
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Dispose();
                }

            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 停止报关单验证密码小时定时器
        /// </summary>
        private void StopKak_Check_BeforeHour_Timer()
        {
            try
            {
                // Same pattern for the hourly password check timer.
                if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer != null)
                {
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Enabled = false;
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Close();
                    IXTATIX.Client.Common.TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Dispose();
                }

            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        #endregion

        #region [公共方法区(静态的工具方法)]

        /// <summary>
        /// 静态方法,解压包含多级目录的压缩文件   
        /// </summary>
        /// <param name="TargetFile">压缩文件</param>
        /// <param name="fileDir">解压目录</param>
        public static List<string> unZipFile(string TargetFile, string fileDir)
        {
            // Returns only names of files at the archive root; nested files are written but not
            // listed.
            List<string> rootList = new List<string>();
            // ZipInputStream reads the entries in stored order; GetNextEntry returns null at the
            // end.
            ZipInputStream s = new ZipInputStream(File.OpenRead(TargetFile.Trim()));
            ZipEntry theEntry;
            string rootDir = fileDir;
            string pathName = "";

            while ((theEntry = s.GetNextEntry()) != null)
            {
                // ExportDB.db is never extracted.
                if (!"ExportDB.db".Equals(theEntry.Name))
                {
                    // Entries whose resolved path falls outside fileDir are skipped.
                    if (!IsEntryInsideDir(fileDir, theEntry.Name))
                    {
                        continue;
                    }
                    // pathName keeps the first directory segment with its backslash; for
                    // "a\b\c.xml" the directory "a\b" becomes "a\".
                    pathName = Path.GetDirectoryName(theEntry.Name);
                    if (pathName.IndexOf(@"\") >= 0)
                    {
                        pathName = pathName.Substring(0, pathName.IndexOf(@"\") + 1);
                    }

                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Any entry with a directory part makes sure fileDir plus that directory
                    // exists before a file is written there.
                    if (directoryName != "")  //为目录,则创建文件夹
                    {
                        rootDir = fileDir + @"\" + directoryName;
                        if (!Directory.Exists(rootDir))
                        {
                            Directory.CreateDirectory(rootDir);
                        }
                    }
                    else if (directoryName == "" && fileName != "")
                    {
                        rootDir = fileDir;
                        rootList.Add(fileName);
                    }
                    else if (directoryName != "" && fileName != "")
                    {
                        if (directoryName.IndexOf(@"\") > 0)
                        {
                            rootDir = fileDir + @"\" + directoryName;
                        }
                    }

                    //级别目录中的目录  
                    if (directoryName == pathName)
                    {
                        rootDir = fileDir + @"\" + pathName;
                    }

                    if (fileName != String.Empty)
                    {
                        // File.Create overwrites an existing file; the entry is copied in
                        // 2048-byte chunks until Read returns 0 at its end.
                        FileStream streamWriter = File.Create(rootDir + @"\" + fileName);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                    }
                }
            }
            s.Close();
            // For entries "a.xml", "sub\b.xml" and "ExportDB.db", files go to fileDir\a.xml and
            // fileDir\sub\b.xml, and the list returned is ["a.xml"].
            return rootList;
        }

        /// <summary>
        /// 判断压缩条目解压后的路径是否位于解压目录内
        /// </summary>
        private static bool IsEntryInsideDir(string fileDir, string entryName)
        {
            // GetFullPath resolves ".." segments, and the trailing backslash on root stops a
            // sibling such as C:\out2 passing as C:\out. With fileDir C:\out, entry "..\x.txt"
            // resolves to C:\x.txt and is rejected. The comparison ignores case.
            string root = Path.GetFullPath(fileDir + @"\");
            string target = Path.GetFullPath(fileDir + @"\" + entryName);
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region MyRegion

        private void txtKakPWD_TextChanged(object sender, MouseButtonEventArgs e)
        {

        }

        private void UploadLog_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the log upload dialog modally with IsReport off, owned by this window.
                MakeSuggestion makeSuggest = new MakeSuggestion("上传日志");
                makeSuggest.IsReport = false;
                makeSuggest.Owner = this;
                makeSuggest.ShowDialog();

                // Marks the click handled so the routed event does not bubble further.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }

        private void BackHnButton_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Marks the action as button-driven and disables saving, password entry and tabs
                // until the check ends or a guard fails.
                KakAction = KakType.Btn;
                SetHandlingState(true);
                ProgressInfoText = string.Empty;
                ErrMsg_Kak = string.Empty;
                ErrMsg_Kak_Visibility = Visibility.Collapsed;
                ErrMsg_Kak_Auto_Visibility = Visibility.Collapsed;
                PWDUp = false;
                // The configured password must be exactly 8 characters; otherwise an error is
                // shown and the page is enabled again.
                if (ConfigInfo.KakPWD.ToString().Length != 8)
                {
                    ErrMsg_Kak = "报关单服务器口令不能为空,请联系管理员进行配置";
                    ErrMsg_Kak_Visibility = Visibility.Visible;
                    SetHandlingState(false);
                    return;
                }
                // KakPWD_Agin is set just before Check below, so a later press is refused with a
                // message until other code clears it.
                if (IXTATIX.Client.Common.TOAD_FrameworkInfomation.KakPWD_Agin)
                {
                    MessageBox.Show("报关单抄报密码验证错误，禧丰源服务器抄报失效", "提示", MessageBoxButton.OK);
                    SetHandlingState(false);
                    return;
                }
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.KakPWD_Agin = true;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = string.Empty;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = string.Empty;
                // The password is copied to the shared KakPWD, which HnBGD_UP clears in its
                // finally block.
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.KakPWD = ConfigInfo.KakPWD.ToString();
                Check();
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                // A failure returns KakAction to None.
                KakAction = KakType.None;
            }
        }

        /// <summary>
        /// 设置处理中状态，处理中时禁用页面操作
        /// </summary>
        private void SetHandlingState(bool isHandling)
        {
            // Every editable part of the page is turned on or off together with IsHandling.
            IsHandling = isHandling;
            SaveEnable = !isHandling;
            KakPWDEnable = !isHandling;
            TabControlEnable = !isHandling;
        }

        #endregion

        #region [公共方法去(代理客户端)]

        /// <summary>
        /// 执行抄报
        /// </summary>
        public void Check()
        {
            try
            {
                // Shows the wait image; IsCheckState true makes HnBGD_UP skip the upload while the
                // check runs.
                WaitImg = true;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsCheckState = true;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.IsRemoteOperate = false;
                IXTATIX.Client.Common.TOAD_FrameworkInfomation.CheckErrMsg = string.Empty;
                try
                {
                    // SubCheck runs on its own STA thread, which components such as WPF or COM
                    // objects need, and as a background thread it does not keep the process alive
                    // at exit.
                    Thread t = new Thread(SubCheck);
                    t.SetApartmentState(ApartmentState.STA);
                    t.IsBackground = true;
                    t.Start();
                }
                catch (Exception exp)
                {
                    // If the thread cannot start, the wait image is hidden and the error is
                    // logged.
                    Logger.Writer.Error(exp.ToString());
                    WaitImg = false;
                }

            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
        }
        #endregion
    }
}
