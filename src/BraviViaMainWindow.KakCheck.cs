/*
 * Runs a remote password check against an adapter service on ComputerIP, shows its result in the
 * window, schedules the timers that start those checks and the automatic download, and unpacks an
 * embedded zip resource. Kak_Check_Before decrypts the saved password from the INI file, marks a
 * check as running and calls KakPWDCheck, which posts an activate request and then runs
 * checker.CheckKakCallBack on a background thread; if the request fails it sets code "304" and
 * calls KakPWDCheckCallback itself. KakPWDCheckCallback branches on the command and, in its
 * finally block, clears the checking flags and re-enables the save and tab controls. The timers
 * are shared fields of TOAD_FrameworkInfomation, and each reset method stops and disposes the old
 * timer before creating a new one. unZipFile writes only entries whose full path resolves under
 * the target folder.
 */
using ICSharpCode.SharpZipLib.Zip;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Resources;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using IXTATIX.Client;
using IXTATIX.Client.Common;
using IXTATIX.Client.PopupWindow;
using Control = System.Windows.Forms.Control;
using MenuItem = System.Windows.Controls.MenuItem;
using Process = System.Diagnostics.Process;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;
using Window = System.Windows.Window;

namespace IXTATIX.Client
{
    public partial class BraviViaMainWindow : MetroWindow, INotifyPropertyChanged
    {
        #region 远程KAK网络员密码验证
        /// <summary>
        /// Does not return a result: the outcome is carried through
        /// TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode and BGD_Up_PWD_CheckMsg, which
        /// KakPWDCheckCallback compares against "200". The flow is a blocking POST to the adapter,
        /// then a new thread running checker.CheckKakCallBack.
        /// </summary>
        private void KakPWDCheck(KakCheckCommond commond)
        {
            FrameworkChecker checker = new FrameworkChecker();

            TOAD_FrameworkInfomation.CheckErrMsg = String.Empty;

            checker.Commond = commond;

            // IsCheckState stays true until KakPWDCheckCallback's finally block sets it back to
            // false.
            TOAD_FrameworkInfomation.IsCheckState = true;
            TOAD_FrameworkInfomation.IsRemoteOperate = false;

            string url = "http://" + TOAD_FrameworkInfomation.ComputerIP + ":12305/Adapter";

            checker.WinForm = this;

            WriteLog(TOAD_FrameworkInfomation.Log_Split, LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);

            #region 进入远控状态;判断能否进行远控
            try
            {
                // Set before the request, so a request that throws leaves the state at this value
                // and the catch below reports the same value.
                TOAD_FrameworkInfomation.KAKState = TOAD_RemoteResult.未连接口岸卡;

                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("client", "garnetia");
                parameters.Add("depin", "garnetia-detection");
                parameters.Add("xml", "<root api=\"adapter-activate\"/>");

                // The timeout is 1000 * 180 = 180,000 ms. The body is read and discarded; a
                // refused connection or timeout throws, which skips the thread start and goes
                // straight to the catch block.
                using (HttpWebResponse response = HttpHelpers.CreatePostHttpResponse(url, parameters, 1000 * 180, null, null, Encoding.UTF8))
                {
                    HttpHelpers.GetResponseString(response, Encoding.UTF8);
                }

                // The thread is a background STA thread, so it does not keep the process alive
                // once the foreground threads end.
                Thread thread = new Thread(checker.CheckKakCallBack);
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
                // Filling in a code other than "200" sends KakPWDCheckCallback down its failure
                // branches, as if the check had failed.
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = "304";
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = TOAD_RemoteResult.未连接口岸卡.ToString();

                WaitImg = false;
                // Called directly on the current thread, so its finally block still resets the
                // checking flags and controls after a failed request.
                KakPWDCheckCallback(checker.Commond);
            }
            #endregion
        }

        /// <summary>
        /// 远程验证口岸卡密码后返回的回调函数
        /// </summary>
        /// <param name="commond"></param>
        public void KakPWDCheckCallback(KakCheckCommond commond)
        {
            #region 接收客户端返回的口岸状态 及操作日志
            // Check and EditKakPWD are handled on a thread-pool task; every other command is
            // marshalled to the UI thread and passed to ModalCheckOpe. Because
            // Task.Factory.StartNew returns at once, the finally block runs before that task's
            // body finishes. For the other commands, Dispatcher.Invoke waits, so finally runs
            // after ModalCheckOpe returns.
            try
            {
                // KAK秘钥校验与修改：Check 提示校验结果，EditKakPWD 恢复编辑状态
                if (commond == KakCheckCommond.Check || commond == KakCheckCommond.EditKakPWD)
                {
                    Task.Factory.StartNew(() =>
                    {
                        var ini = new Common.IniFile();

                        if (commond == KakCheckCommond.Check)
                        {
                            // Any code other than "200" counts as failure. The popup appends the
                            // retry count, e.g. message M, count 2 and maximum 5 give
                            // "M\r\n[重试次数：2/5]".
                            if (!TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode.Equals(200.ToString()))
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    this.Dispatcher.Invoke(new Action(delegate
                                    {
                                        // Dispatcher.Invoke waits for the delegate, and ShowDialog
                                        // waits for the popup to close, so this task thread pauses
                                        // until the user dismisses it.
                                        new PopupRemind(string.Format("{0}\r\n[重试次数：{1}/{2}]", TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg, ConfigurationInfo.GetKaPwdErrorCount(ConfigInfo.Code), TOAD_FrameworkInfomation.KaPwdErrorMaxCount)).ShowDialog();
                                    }));
                                }));
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    new PopupRemind(string.Format("{0}\r\n解锁按钮已失效", TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg)).ShowDialog();
                                }));
                            }

                            // After either popup closes, the form goes back to read-only mode.
                            // CHANGED_KAKPWD is then reloaded by AES-decrypting the
                            // Config/KAK_PWD_Changed value from the INI file.
                            this.EditVisibility = Visibility.Visible;
                            this.SaveVisibility = Visibility.Collapsed;
                            this.KakPWDEnable = false;
                            this.ConfigInfo.CHANGED_KAKPWD = BusinessDataBiz.AesDecrypt(ini.IniReadValue("Config", "KAK_PWD_Changed", TOAD_FrameworkInfomation.IniFilePath));
                            this.ShowUserInformation();
                            this.RefreshAccountSelection();
                            this.SetLoginState(false);
                        }
                        else if (commond == KakCheckCommond.EditKakPWD)
                        {
                            // In edit mode a failed check keeps the form editable: the error text
                            // is shown and save and password input are re-enabled. The return
                            // leaves only the task's lambda.
                            if (!TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode.Equals(200.ToString()))
                            {
                                this.ErrMsg_Kak_Visibility = Visibility.Visible;
                                this.ErrMsg_Kak = TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg;
                                TOAD_FrameworkInfomation.IsCheckState = false;
                                this.SaveEnable = true;
                                this.KakPWDEnable = true;
                                return;
                            }

                            // On success the result fields are emptied, so nothing from this check
                            // is carried into the next one.
                            TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = string.Empty;
                            TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = string.Empty;
                            this.ShowUserInformation();

                            this.EditVisibility = Visibility.Visible;
                            this.SaveVisibility = Visibility.Collapsed;
                            this.KakPWDEnable = false;
                        }
                    });
                }
                else
                this.Dispatcher.Invoke(new Action(() =>
                {
                    DelegateInfo delegateInfo = new DelegateInfo();

                    if (commond == KakCheckCommond.Refresh)
                    {
                        delegateInfo.commond = commond;
                    }
                    else
                    {
                        // Check and EditKakPWD never reach this branch, so every command here
                        // other than Refresh is rewritten to AutoDownBefore, both in the captured
                        // parameter and in delegateInfo.
                        commond = KakCheckCommond.AutoDownBefore;
                        delegateInfo.commond = KakCheckCommond.AutoDownBefore;
                    }

                    delegateInfo.checkWindow = this;

                    ModalCheckOpe(CheckOpeWin, delegateInfo);
                }), new object[0]);
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
            finally
            {
                // These resets run on every path through the method, including exceptions. For
                // Check and EditKakPWD they run as soon as the task is started.
                TOAD_FrameworkInfomation.IsCheckState = false;
                TOAD_FrameworkInfomation.IsKakChecking = false;
                SaveEnable = true;
                TabControlEnable = true;
            }
            #endregion
        }
        #endregion

        #region 保存口岸密码到INI文件
        /// <summary>
        /// Writes ConfigInfo.KakPWD to section KAK, key KakPWD of IniFilePath. Any exception is
        /// only logged, and the success log line is then skipped.
        /// </summary>
        private void SaveKAKPWD()
        {
            try
            {
                IniFile iniFile = new IniFile();
                // The password is stored TripleDES-encrypted. Kak_Check_Before reads it back with
                // the matching DESDecrypst, so both must change together.
                iniFile.IniWriteValue("KAK", "KakPWD", BizFunction.DESEncrypt(ConfigInfo.KakPWD, TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);
                WriteLog("口岸卡密码已保存", LogLevel.Operate, TOAD_FrameworkInfomation.NOR_LEVEL_COLOR, false);
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }
        #endregion

        #region 自动下载前及下载前时间控制

        #region 自动下载前检测
        /// <summary>
        /// Returns without checking only when GetKAKCheck() is true and one of the two check timers
        /// exists and is enabled. In every other case, including GetKAKCheck() being false, the
        /// result fields are emptied and a check starts with the AutoDownBefore command.
        /// </summary>
        private void Kak_Check_Before()
        {
            try
            {
                if (GetKAKCheck())
                {
                    if ((TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer != null)
                        && (TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Enabled))
                    {
                        return;
                    }

                    if ((TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer != null)
                        && (TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Enabled))
                    {
                        return;
                    }
                }

                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckCode = String.Empty;
                TOAD_FrameworkInfomation.BGD_Up_PWD_CheckMsg = String.Empty;
                // Set before the check starts. It is cleared either by KakPWDCheckCallback's
                // finally block or by the catch below.
                TOAD_FrameworkInfomation.IsKakChecking = true;

                TabControlEnable = false;

                // The password must be in TOAD_FrameworkInfomation.KakPWD before KakPWDCheck runs,
                // so the decryption comes first.
                TOAD_FrameworkInfomation.KakPWD = BizFunction.DESDecrypst(new IniFile().IniReadValue("KAK", "KakPWD", TOAD_FrameworkInfomation.IniFilePath), TOAD_FrameworkInfomation.KEY);

                KakPWDCheck(KakCheckCommond.AutoDownBefore);
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
                // The check did not start (e.g. the saved password could not be read), so the
                // checking flag and the tab control are released here.
                TOAD_FrameworkInfomation.IsKakChecking = false;
                TabControlEnable = true;
            }
        }
        #endregion

        #region 自动下载时间控制
        /// <summary>
        /// Replaces BGD_Up_Timer with one aimed at the next download time from
        /// GetNextAutoDownTime(now, DateIndex, TimeIndex). The delay is capped at
        /// Timer_Interval_Max: with 3 hours ahead (10,800,000 ms) and a smaller cap, the timer
        /// fires at the cap instead. System.Timers.Timer has AutoReset true by default, so it
        /// repeats at that interval until stopped.
        /// </summary>
        private void Auto_DownloadIn()
        {
            try
            {
                StopAutoDown();

                DateTime timer = BusinessDataBiz.GetNextAutoDownTime(DateTime.Now, ConfigInfo.DateIndex, ConfigInfo.TimeIndex);

                TOAD_FrameworkInfomation.BGD_Up_Timer = new Timer();

                // If the next time is not in the future, differ is zero or negative. Setting
                // Interval then throws ArgumentException, which is caught and logged, and the new
                // timer is never enabled.
                TimeSpan differ = timer - DateTime.Now;

                // 设置定时器之间的时间间隔；单位为毫秒，最长不超过 Timer_Interval_Max
                if (differ.TotalMilliseconds > TOAD_FrameworkInfomation.Timer_Interval_Max)
                {
                    TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = TOAD_FrameworkInfomation.Timer_Interval_Max;
                }
                else
                {
                    // Recomputed just before it is assigned, so time spent since the first
                    // subtraction is not added to the delay.
                    differ = timer - DateTime.Now;
                    TOAD_FrameworkInfomation.BGD_Up_Timer.Interval = differ.TotalMilliseconds;
                }

                TOAD_FrameworkInfomation.BGD_Up_Timer.Elapsed += new ElapsedEventHandler(BGDLoadTimer_InDownLoad);

                TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled = true;
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Disposes the timer but leaves the field pointing at it. Auto_DownloadIn replaces the
        /// field right after calling this.
        /// </summary>
        private void StopAutoDown()
        {
            try
            {
                if (TOAD_FrameworkInfomation.BGD_Up_Timer != null)
                {
                    TOAD_FrameworkInfomation.BGD_Up_Timer.Enabled = false;
                    TOAD_FrameworkInfomation.BGD_Up_Timer.Stop();
                    TOAD_FrameworkInfomation.BGD_Up_Timer.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }
        #endregion

        #region 下载前检测时间控制

        /// <summary>
        /// Same stop-and-dispose pattern as StopAutoDown, applied to the one-hour-before check
        /// timer.
        /// </summary>
        private void StopBeforeHour()
        {
            try
            {
                if (TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer != null)
                {
                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Enabled = false;
                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Stop();
                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Aims Kak_Check_BeforeHour_Timer at one hour before the next automatic download. Example:
        /// with the download at 10:00 and the time now 08:30, differ is 1,800,000 ms and the timer
        /// fires at 09:00. At 09:20 with Enabled true, the hour mark has passed but the download
        /// has not, so the timer fires after 1000 ms. If the download time has passed, or Enabled
        /// is false inside the last hour, no timer is created.
        /// </summary>
        private void BeforeHour_ResetTimer(Boolean Enabled)
        {
            try
            {
                StopBeforeHour();

                DateTime current_DateTime = BusinessDataBiz.GetNextAutoDownTime(DateTime.Now, ConfigInfo.DateIndex, ConfigInfo.TimeIndex);

                TimeSpan differ = current_DateTime.AddHours(-1) - DateTime.Now; //自动下载前1小时提前进行口岸检测

                #region
                if (differ.TotalMilliseconds > 0)
                {
                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer = new Timer();

                    differ = current_DateTime.AddHours(-1) - DateTime.Now;
                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Interval = differ.TotalMilliseconds;
                    // Both check timers raise the same Kak_Check_AutoBefore_Timer_Event handler.
                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Elapsed += new ElapsedEventHandler(Kak_Check_AutoBefore_Timer_Event);

                    TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Enabled = true;
                }
                #endregion

                else if (Enabled == true && current_DateTime > DateTime.Now)
                {
                    #region
                    TimeSpan differE = current_DateTime.AddHours(-1) - DateTime.Now;

                    if (differE.TotalMilliseconds <= 0)
                    {
                        TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer = new Timer();

                        TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Interval = 1000;
                        TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Elapsed += new ElapsedEventHandler(Kak_Check_AutoBefore_Timer_Event);

                        TOAD_FrameworkInfomation.Kak_Check_BeforeHour_Timer.Enabled = true;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }


        /// <summary>
        /// Replaces Kak_Check_AutoBefore_Timer with one that fires at GetNextCheckKakTime(now).
        /// Interval must be positive, so a returned time that is not after now makes the setter
        /// throw; the exception is logged and the timer is never enabled.
        /// </summary>
        private void Before_ResetTimer()
        {
            try
            {
                StopBefore();

                DateTime current_DateTime = BusinessDataBiz.GetNextCheckKakTime(DateTime.Now);

                TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer = new Timer();
                TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Interval = (current_DateTime - DateTime.Now).TotalMilliseconds;
                TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Elapsed += new ElapsedEventHandler(Kak_Check_AutoBefore_Timer_Event);
                TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Enabled = true;
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Same stop-and-dispose pattern, applied to the auto-before check timer.
        /// </summary>
        private void StopBefore()
        {
            try
            {
                if (TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer != null)
                {
                    TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Enabled = false;
                    TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Stop();
                    TOAD_FrameworkInfomation.Kak_Check_AutoBefore_Timer.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }
        #endregion

        #region 释放内置资源文件
        /// <summary>
        /// Writes the embedded ResourceZip bytes to Resource.zip in the base directory, extracts
        /// them into a Resource folder there, then deletes the zip. An existing Resource.zip or an
        /// existing Resource folder makes it return without writing anything.
        /// </summary>
        private void ReleaseResourceFiles()
        {
            try
            {
                string zipFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource.zip");

                if (File.Exists(zipFile))
                {
                    return;
                }

                if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource")))
                {
                    return;
                }

                byte[] data = Properties.Resources.ResourceZip;

                FileStream fileStream = new FileStream(zipFile, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(fileStream);
                writer.Write(data, 0, data.Length);
                writer.Close();
                fileStream.Close();

                unZipFile(zipFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource"));

                // Reached only if extraction returns without throwing; otherwise the catch logs
                // the exception and Resource.zip stays on disk.
                File.Delete(zipFile);
            }
            catch (Exception ex)
            {
                LogHelper.LogTextWritterDebug.Error(ex.ToString());
            }
        }
        #endregion

        #region 解压下载的更新文件
        /// <summary>
        /// Extracts entries in stream order and returns the names of files at the zip root only.
        /// Files in subfolders are extracted but not listed. Only an entry named exactly
        /// "__MACOSX/" is skipped by name.
        /// </summary>
        public static List<string> unZipFile(string TargetFile, string fileDir)
        {
            List<string> fileList = new List<string>();

            ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(TargetFile.Trim()));
            ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;

            string rootDir = fileDir;
            string fileExt = "";

            while ((theEntry = s.GetNextEntry()) != null)
            {
                if (!"__MACOSX/".Equals(theEntry.Name))
                {
                    // An entry whose combined path resolves outside fileDir, for example
                    // "..\x.txt", is skipped before any folder or file is created.
                    if (!IsInsideFolder(fileDir, fileDir + "\\" + theEntry.Name))
                    {
                        continue;
                    }

                    // fileExt keeps the first folder segment with a trailing backslash when the
                    // folder is nested: "a\b" becomes "a\", while a single-level "a" stays "a".
                    fileExt = Path.GetDirectoryName(theEntry.Name);
                    if (fileExt.IndexOf("\\") >= 0)
                        fileExt = fileExt.Substring(0, fileExt.IndexOf("\\") + 1);

                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);

                    // Example: entry "a\b\c.txt" gives directoryName "a\b" and fileName "c.txt",
                    // so fileDir\a\b is created. Entry "c.txt" uses fileDir and is added to the
                    // returned list. A folder entry "a/" has an empty fileName, so only its folder
                    // is created.
                    if (directoryName != "")
                    {
                        // Each entry's folder comes from its own path, whether or not it exists yet.
                        rootDir = fileDir + "\\" + directoryName;
                        if (!Directory.Exists(rootDir))
                        {
                            Directory.CreateDirectory(rootDir);
                        }
                    }
                    // 根目录下的文件名(非目录)
                    else if (directoryName == "" && fileName != "")
                    {
                        rootDir = fileDir;
                        fileList.Add(fileName);
                    }
                    else if (directoryName != "" && fileName != "" && directoryName.IndexOf("\\") > 0)
                    {
                        rootDir = fileDir + "\\" + directoryName;
                    }


                    // For a single-level folder, rootDir is set again to the same folder.
                    if (directoryName == fileExt)
                    {
                        rootDir = fileDir + "\\" + fileExt;
                    }

                    // The target path is checked again before the file is written.
                    if (fileName != String.Empty && IsInsideFolder(fileDir, rootDir + "\\" + fileName))
                    {
                        // File.Create overwrites an existing file. The current entry's data is
                        // copied in 2048-byte chunks until Read returns 0 at the end of the entry.
                        FileStream streamWriter = File.Create(rootDir + "\\" + fileName);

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
            return fileList;
        }

        /// <summary>
        /// Both paths are resolved to full paths, and the base always ends with a backslash, so the
        /// base "C:\out" does not match "C:\out2\x". The comparison ignores case, so "C:\OUT\x" is
        /// inside "C:\out".
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string basePath = Path.GetFullPath(baseDir + "\\");
            if (!basePath.EndsWith("\\"))
            {
                basePath += "\\";
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Event
        /// <summary>
        /// When ConfigInfo.SavePath is set, it is handed to Process.Start, which opens it through
        /// the shell. A null or empty path does nothing.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            string path = ConfigInfo.SavePath;

            if (!string.IsNullOrEmpty(path))
            {
                Process.Start(path);
            }
        }
        #endregion
    }
}
