/*
 * Provides the static cloud-backup helpers of BusinessDataBiz: building a zipped local backup,
 * naming it, uploading it to an OSS bucket, listing and pruning older cloud copies, plus locating
 * the install folder from shortcuts and wrapping native decrypt and error-message calls.
 * GetXMLDate runs first and records the zip path in TOAD_FrameworkInfomation.backUpFilePath;
 * UpLoadFile later reads that path, uploads through UpLoadFileToCloud, and in silent mode prunes
 * old copies through DeleteFileFromCloud and DeleteObjects. The cloud methods share the
 * class-level wp and ossClient fields, which each call rebuilds from the current system proxy and
 * the credentials in the OSSAccessDto. Cloud results are integer codes: 0 for success, -87 for an
 * expired security token, and CommonStatusEnum.CLOUD_NET_ERROR for other failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Data;
using System.Data.Odbc;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using IXTATIX.Client.Common;
using System.ServiceModel;
using System.Net;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using Aliyun.OpenServices;
using Aliyun.OpenServices.OpenStorageService;
using IWshRuntimeLibrary;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 功能：1、备份压缩工具。2、打开备份目录。3、导入备份。4、上传备份文件至云端服务器。5、从云端服务器获取备份文件列表。
    /// </summary>
    public partial class BusinessDataBiz
    {
        #region 从云端获取备份列表
        /// <summary>
        /// 从云端获取备份列表
        /// </summary>
        /// <param name="dto">从BS端接口返回得到的实体类对象</param>
        /// <param name="isSilent">是否静默操作</param>
        /// <param name="lst">当前针对当前应用的备份文件列表</param>
        /// <returns>返回值 0：一切正常；-87、-89：异常</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCloudFileList(OSSAccessDto dto, out List<string> lst, bool isSilent = false)
        {
            // Starts at 1, but it is always overwritten by either GetObjectList's result or the
            // catch block.
            int returnValue = 1;

            // Assigned before the try so the out parameter is set even when the call below throws.
            lst = new List<string>();
            try
            {
                #region 从云端获取备份列表
                // The listed folder is the credentials' folderAddr followed by the current
                // CurrAxCode, so only this application's backups are returned.
                returnValue = GetObjectList(dto, dto.credentials.folderAddr + TOAD_FrameworkInfomation.CurrAxCode, out lst);
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception not already handled inside GetObjectList becomes a network error,
                // and lst stays empty.
                returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }

            return returnValue;
        }

        #endregion

        #region 从云端获取备份列表
        /// <summary>
        /// 从云端获取备份列表
        /// </summary>
        /// <param name="dto">从BS端接口返回得到的实体类对象</param>
        /// <param name="fileKey">文件键</param>
        /// <param name="lstObjects">当前云端所有备份文件</param>
        /// <returns>返回值 0：一切正常；-87、-89：异常</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetObjectList(OSSAccessDto dto, string fileKey, out List<string> lstObjects)
        {
            int returnValue = 0; 
            lstObjects = new List<string>();
            try
            {
                // Reads the default system proxy through a non-public WebProxy property using
                // reflection; if that property is absent, the null reference lands in the generic
                // catch as a network error.
                IWebProxy oIWebProxy = GlobalProxySelection.Select;
                wp = oIWebProxy.GetType().GetProperty("WebProxy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oIWebProxy, null) as WebProxy;

                // The OSS client is routed through the proxy host and port only when the proxy has
                // an address.
                if (wp.Address != null)
                {
                    ClientConfiguration config = new ClientConfiguration();
                    config.ProxyHost = wp.Address.Host;
                    config.ProxyPort = wp.Address.Port;

                    //有代理地址，则加载
                    ossClient = new OssClient(new Uri(dto.credentials.prefix), dto.credentials.accessKeyId, dto.credentials.accessKeySecret, dto.credentials.securityToken, config);
                }
                else
                {
                    //无代理地址，则正常加载
                    ossClient = new OssClient(dto.credentials.prefix, dto.credentials.accessKeyId, dto.credentials.accessKeySecret, dto.credentials.securityToken);
                }

                // Lists within the bucket named in the credentials.
                ListObjectsRequest listObjectsRequest = new ListObjectsRequest(dto.credentials.bucket);
                //设置开始阅读目录
                listObjectsRequest.Prefix = fileKey;
                // With "/" as the delimiter, only objects directly under the prefix come back, not
                // those in deeper subfolders.
                listObjectsRequest.Delimiter = "/";
                // Using the prefix as the marker starts the listing after the folder key itself.
                listObjectsRequest.Marker = fileKey;
                // Only the first page of results is read, as returned by a single ListObjects
                // call.
                foreach (var objectSummary in ossClient.ListObjects(listObjectsRequest).ObjectSummaries)
                {
                    //跳过目录本身
                    if (fileKey.Contains(objectSummary.Key.TrimEnd('/')))
                    {
                        // Skips any key that, once its trailing slash is removed, is a substring
                        // of the folder key, which is how the folder entry is recognised.
                        continue;
                    }

                    // Keeps only the bare file name; for example, "dir/APP_1_x_v.zip" is added as
                    // "APP_1_x_v".
                    lstObjects.Add(Path.GetFileNameWithoutExtension(objectSummary.Key));
                }
            }
            catch (OssException ex)
            {
                // The OSS error code string is what separates an expired temporary token from
                // other service errors.
                if (string.Equals("SecurityTokenExpired", ex.ErrorCode))
                {
                    returnValue = -87;
                }
                else
                {
                    returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
                }
            }
            catch (Exception ex)
            {
                returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }

            return returnValue;
        }

        #endregion

        #region 压缩XML数据文件,并生成备份信息文件
        /// <summary>
        /// 压缩XML数据文件,并生成备份信息文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetXMLDate(object[] obj)
        {
            // Declared outside the try so the outer catch can still delete the working folder.
            string zipFilePath = string.Empty, backUpFileName = string.Empty;
            try
            {
                string sCloudFileName = string.Empty;
                object[] objArr = new object[4];
                // obj is used as in/out: [0] is the working folder, [1] is the silent flag, and
                // [2] receives the status code for the caller.
                zipFilePath = obj[0].ToString();
                bool isSilent = Convert.ToBoolean(obj[1]);

                // The timestamped name comes from GetCloudFileName with an empty date, so the
                // current time is used.
                sCloudFileName = BusinessDataBiz.GetCloudFileName(TOAD_FrameworkInfomation.CurrAxCode, "");
                backUpFileName = Path.Combine(zipFilePath, sCloudFileName);

                #region 构造方法中的参数数组 object[](Boolean isCloud, string zipFilePath, int returnValue, string backUpFileName)
                objArr[0] = true;
                objArr[1] = zipFilePath;
                objArr[2] = 0;
                objArr[3] = backUpFileName;
                #endregion

                #region 备份
                // These three calls must run in this order before the backup; DataBackup writes
                // its status into objArr[2].
                SysDataBiz.Ref_sysinf(false);
                SysDataBiz.YmfpAddDog();
                SysDataBiz.DataBackup(objArr);

                //备份失败
                obj[2] = objArr[2];
                // The cast needs objArr[2] to hold a boxed int, which it does from the initial 0
                // unless DataBackup stores something else.
                if (((int)obj[2]) != 0)
                {
                    return;
                }
                #endregion

                #region 压缩备份文件
                try
                {
                    // A nonzero result means the backup or its .zip is not in place; the whole
                    // working folder is then removed recursively and BACKUP_DBERROR is reported.
                    if (IXTATIX.Common.CommonFileManage.CheckFileExist(backUpFileName, backUpFileName + ".zip") != 0)
                    {
                        if (Directory.Exists(zipFilePath)) { Directory.Delete(zipFilePath, true); }
                        obj[2] = (int)CommonStatusEnum.BACKUP_DBERROR;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    /*数据错误，中断备份*/
                    TOAD_FrameworkInfomation.backUpFilePath = string.Empty;
                    if (Directory.Exists(zipFilePath)) { Directory.Delete(zipFilePath, true); }
                    obj[2] = (int)CommonStatusEnum.BACKUP_DBERROR;
                    return;
                }

                // UpLoadFile relies on this path; it is only set on success, and the check at 173
                // is what guarantees the ".zip" file exists.
                TOAD_FrameworkInfomation.backUpFilePath = backUpFileName + ".zip";

                #endregion
            }
            catch (Exception ex1)
            {
                if (Directory.Exists(zipFilePath)) { Directory.Delete(zipFilePath, true); }
                // Any failure outside the inner try, including a bad obj array, is reported as -91
                // after the working folder is cleared.
                obj[2] = -91;
                return;
            }
        }

        #endregion

        #region 上传备份文件至云端服务器
        /// <summary>
        /// 上传备份文件至云端服务器
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int UpLoadFileToCloud(OSSAccessDto dto, string filePath)
        {
            int returnValue = 0;
            try
            {
                // The object key is folderAddr plus the local file name with its extension.
                // GetObjectList strips that extension again, and DeleteFileFromCloud appends
                // ".zip" back.
                returnValue = PutObject(dto, filePath, dto.credentials.folderAddr + Path.GetFileName(filePath), null);
            }
            catch (Exception ex)
            {
                returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }

            return returnValue;
        }

        #endregion

        #region 获取当前云端的备份文件名：文件头_机构代码_日期_版本
        /// <summary>
        /// 获取当前云端的备份文件名：文件头_机构代码_日期_版本
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCloudFileName(string fileHeader, string dtNow = "")
        {
            //文件名格式
            string fileNameFormat = string.Empty;
            // versionNo joins CurrSysVersion with the build number after leading and trailing
            // underscores are trimmed; for example, "A" and "_b_" give "Ab".
            string versionNo = string.Empty;
            DateTime ct;

            // The four parts are joined by underscores: header, TaxOrgCode, timestamp, version.
            fileNameFormat = "{0}_{1}_{2}_{3}";

            versionNo = TOAD_FrameworkInfomation.CurrSysVersion + TOAD_FrameworkInfomation.CurrSysBuildNo.Trim('_');

            if (string.IsNullOrEmpty(dtNow))
            {
                ct = DateTime.Now;

                // The timestamp format yields 18 digits, down to ten-thousandths of a second, so
                // two backups taken moments apart still get distinct names.
                dtNow = ct.ToString("yyyyMMddHHmmssffff");
            }

            // Passing the dtNow parameter reproduces an earlier name instead of creating a new
            // one.
            return string.Format(fileNameFormat, fileHeader, ConfigurationInfo.CfgEntity.TaxOrgCode, dtNow, versionNo);
        }
        #endregion

        #region 上传备份文件至云端服务,并生成备份信息文件
        /// <summary>
        /// 上传备份文件至云端服务,并生成备份信息文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int UpLoadFile(List<string> lst,  bool isSilent)
        {
            // Stays -1 when there is no recorded backup path or the file does not exist, so
            // nothing is uploaded and nothing is pruned.
            int returnValue = -1;
            try
            {
                //无论联网备份成功或者不成功。
                List<string> lstOBJFile = null;

                if (lst != null)
                {
                    // Only cloud entries whose name contains the current system version are
                    // candidates for deletion; copies from other versions are left alone.
                    lstOBJFile = lst.FindAll(delegate(string s)
                    {
                        return s.Contains(TOAD_FrameworkInfomation.CurrSysVersion);
                    });
                }

                // This depends on GetXMLDate having set backUpFilePath earlier in the same
                // session.
                if (false == string.IsNullOrEmpty(TOAD_FrameworkInfomation.backUpFilePath))
                {
                    if (System.IO.File.Exists(TOAD_FrameworkInfomation.backUpFilePath) == true)
                    {
                        returnValue = BusinessDataBiz.UpLoadFileToCloud(TOAD_FrameworkInfomation.ossAccessInfo, TOAD_FrameworkInfomation.backUpFilePath);
                    }
                }

                // Old copies are removed only after a successful upload, so a failed upload never
                // reduces the number of backups held in the cloud.
                if (returnValue == 0)
                {
                    if (isSilent == true && lstOBJFile != null && lstOBJFile.Count >= 1)
                    {
                        //少于1份的话则为正常上传数据
                        BusinessDataBiz.DeleteFileFromCloud(TOAD_FrameworkInfomation.ossAccessInfo, lstOBJFile, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }

            return returnValue;
        }

        #endregion

        #region 删除备份文件至云端服务(删除即将过期的备份文件)
        /// <summary>
        /// 删除备份文件至云端服务(删除即将过期的备份文件)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int DeleteFileFromCloud(OSSAccessDto dto, List<string> lst, int keepFileCount)
        {
            int returnValue = 0;

            try
            {
                //把多余的老备份文件删掉。
                string objectKey = string.Empty;

                // The loop runs lst.Count - keepFileCount + 1 times from the front of the list;
                // with keepFileCount 1 and three names it deletes indexes 0, 1 and 2, and with an
                // empty list it does not run.
                for (int ic = 0; ic < lst.Count - keepFileCount + 1; ic++)
                {
                    objectKey = dto.credentials.folderAddr + lst[ic] + ".zip";
                    // Stops at the first failed delete and returns that code, leaving later
                    // entries in place.
                    returnValue = DeleteObjects(dto, objectKey);

                    if (returnValue != 0)
                    {
                        // Entries are deleted in list order, so which copies go depends on how the
                        // caller's list is ordered.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }

            return returnValue;
        }

        #endregion

        #region 删除云端备份文件
        /// <summary>
        /// 删除云端备份文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int DeleteObjects(OSSAccessDto dto, string fileKey)
        {
            // The proxy lookup below sits outside this method's try, so a reflection failure
            // propagates to the caller; DeleteFileFromCloud catches it as a network error.
            int returnValue =0;

            IWebProxy p = GlobalProxySelection.Select;
            PropertyInfo pp = p.GetType().GetProperty("WebProxy", BindingFlags.Instance | BindingFlags.NonPublic);
            wp = pp.GetValue(p, null) as WebProxy;

            if (wp.Address != null)
            {
                ClientConfiguration config = new ClientConfiguration();
                config.ProxyHost = wp.Address.Host;
                config.ProxyPort = wp.Address.Port;

                //有代理地址，则加载
                ossClient = new OssClient(new Uri(dto.credentials.prefix), dto.credentials.accessKeyId, dto.credentials.accessKeySecret, dto.credentials.securityToken, config);
            }
            else
            {
                //无代理地址，则正常加载
                ossClient = new OssClient(dto.credentials.prefix, dto.credentials.accessKeyId, dto.credentials.accessKeySecret, dto.credentials.securityToken);
            }

            try
            {
                // Deletes one object by its exact key from the credentials' bucket.
                ossClient.DeleteObject(dto.credentials.bucket, fileKey);
            }
            catch (OssException ex)
            {
                if (string.Equals("SecurityTokenExpired", ex.ErrorCode))
                {
                    returnValue = -87;
                }
                else
                {
                    returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
                }
            }
            catch (Exception ex)
            {
                returnValue = (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }

            return returnValue;
        }

        #endregion

        #region 获取项目所在位置
        /// <summary>
        /// 获取项目所在位置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIxtatixPath()
        {
            string menuPath = string.Empty;

            // A fixed install location is checked first; if the executable is found there, no
            // shortcut scan is done.
            if (System.IO.File.Exists(@"C:\IXTATIX\IXTATIX.exe"))
            {
                return @"C:\IXTATIX";
            }

            //目的是为了获取所有桌面和开始菜单快捷方式。
            List<string> listLink = new List<string>();

            // Collects the top-level files from the all-users Start Menu and from the current
            // user's desktop; subfolders are not searched.
            if (Directory.Exists(BusinessDataBiz.GetAllUsersStartMenuPath()))
            {
                GetAllFiles(BusinessDataBiz.GetAllUsersStartMenuPath(), listLink);
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)))
            {
                GetAllFiles(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), listLink);
            }

            foreach (string fileName in listLink)
            {
                // Only .lnk files whose path contains the fixed name fragment are considered.
                if (!fileName.Contains(".lnk"))
                {
                    continue;
                }

                if (!fileName.Contains("出口退税"))
                {
                    continue;
                }

                // Uses the shortcut's Arguments rather than its target, so the program path is
                // expected in the arguments.
                menuPath = BusinessDataBiz.GetPathBylink(fileName);

                if (!System.IO.File.Exists(menuPath))
                {
                    continue;
                }

                // Upper-casing makes the "\BIN\" test case-insensitive.
                if (!menuPath.ToUpper().Contains("\\BIN\\"))
                {
                    continue;
                }

                // Returns everything before the bin folder; for example, "D:\X\Bin\app.exe" gives
                // "D:\X". The first matching shortcut wins.
                return menuPath.Substring(0, menuPath.ToUpper().IndexOf("\\BIN\\"));
            }

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Appends the full paths of the files directly in dirPath to listLink; subdirectories are
        /// not entered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetAllFiles(string dirPath, List<string> listLink)
        {
            DirectoryInfo dir = new DirectoryInfo(dirPath);
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                listLink.Add(file.FullName);
            }
        }

        #region 获取快捷方式的安装目录
        /// <summary>
        /// 获取快捷方式的安装目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPathBylink(string linkpath)
        {
            // Returns an empty path when the .lnk file is missing, so the caller's File.Exists
            // check at 429 skips it.
            if (System.IO.File.Exists(linkpath))
            {
                // Reads the shortcut through the Windows Script Host COM shortcut object.
                return ((IWshShortcut)new WshShellClass().CreateShortcut(linkpath)).Arguments;
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region 获取所有用户的桌面文件夹路径
        /// <summary>
        /// Fills a 260-character buffer from the shell folder lookup with folder id 25; the native
        /// return code is ignored, so a failed lookup can yield an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAllUsersDesktopFolderPath()
        {
            StringBuilder sbPath = new StringBuilder(260);
            SHGetFolderPath(IntPtr.Zero, 25, IntPtr.Zero, 0, sbPath);
            return sbPath.ToString();
        }
        #endregion

        #region 获取所有用户的开始菜单文件夹路径
        /// <summary>
        /// Same lookup as the desktop method with folder id 23; GetIxtatixPath checks that the
        /// returned path exists before reading from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAllUsersStartMenuPath()
        {
            StringBuilder sbPath = new StringBuilder(260);
            SHGetFolderPath(IntPtr.Zero, 23, IntPtr.Zero, 0, sbPath);
            return sbPath.ToString();
        }
        #endregion

        #region AES解密
        /// <summary>
        /// Base64-decodes the input and decrypts it with AES in ECB mode with PKCS7 padding, using
        /// the UTF-8 bytes of the key string as the key; the result is read back as UTF-8 text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AesDecrypt(string str)
        {
            // Null or empty input returns null instead of throwing.
            if (string.IsNullOrEmpty(str)) return null;
            string key = "<AES_KEY>";
            byte[] decryptBytes = Convert.FromBase64String(str);
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            // Invalid Base64, a wrong key, or bad padding throws out of this method, since nothing
            // here catches it.
            byte[] decryptToBytes = rm.CreateDecryptor().TransformFinalBlock(decryptBytes, 0, decryptBytes.Length);
            return Encoding.UTF8.GetString(decryptToBytes);
        }
        #endregion

        #region 获取错误信息
        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="xml_in"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SpcGetErrMsgStr(int xml_in)
        {
            // Converts the native error-message pointer to a string using the ANSI code page.
            try
            {
                return Marshal.PtrToStringAnsi(SpcGetErrMsg(xml_in));
            }
            catch (AccessViolationException e)
            {
                // On failure, a fixed message is returned in place of the error text, so callers
                // cannot tell the two apart by type.
                return "调用Erp核心API异常! 尝试访问受保护的的内存(用于确定访问冲突)!";
            }
            catch (Exception ex)
            {
                return "调用Erp核心API异常!";
            }
        }
        #endregion

        #region 数据解密服务
        /// <summary>
        /// 数据解密服务
        /// </summary>
        /// <param name="dzkak_pwd"></param>
        /// <param name="xml_in"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Security.SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public static string DataDecrypt(string dzkak_pwd, string xml_in)
        {
            // The SecurityCritical and HandleProcessCorruptedStateExceptions attributes are what
            // allow the AccessViolationException catch below to run for native faults.
            try
            {
                // The native decrypt result is read as an ANSI string from the returned pointer.
                return Marshal.PtrToStringAnsi(
                    dataDecrypt2(dzkak_pwd, xml_in));
            }
            catch (AccessViolationException e)
            {
                // Returns a readable message instead of throwing, so callers must check the text
                // to detect failure.
                return "调用Erp核心API异常! 尝试访问受保护的的内存(用于确定访问冲突)!";
            }
            catch
            {
                return "调用Erp核心API异常!";
            }
        }
        #endregion

        #region 获取本地区代
        /// <summary>
        /// 获取本地区代
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLocalDqdm(string areaCode="")
        {
            // Returns areaCode exactly as passed, with no lookup.
            return areaCode;
        }
        #endregion

    }
}
