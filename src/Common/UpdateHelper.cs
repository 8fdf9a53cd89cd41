/*
 * Checks an OSS bucket for a newer client release and hands the install over to a separate updater
 * program. CheckNeedUpdate records the running assembly version and calls SystemVersionCheck. That
 * method downloads a version-list XML through GetObject and turns the matching node into a DataSet
 * with ConvertXMLToDataSet. It then writes the newest version, its update notes from GetSysVerInfo
 * and an update flag into TOAD_FrameworkInfomation. NewUpdate later reads those shared values,
 * unpacks the zip named after the version and launches the updater, while Download and
 * CalPartCount fetch a file in byte ranges through the one OssClient built in the static
 * constructor.
 */
using Aliyun.OpenServices.OpenStorageService;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// All members are static and share the one OssClient and the TOAD_FrameworkInfomation state,
    /// so there is no instance to create.
    /// </summary>
    public class UpdateHelper
    {
        /// <summary>
        /// Built once in the static constructor and used by GetObject, GetObjectSize and Download;
        /// every bucket read in this class goes through it.
        /// </summary>
        private static OssClient ossClient;

        /// <summary>
        /// 当前系统版本
        /// </summary>
        public static string CurrSysVersion= "";

        #region 更新相关方法
        /// <summary>
        /// Imported from wininet and called only by IsConnectedInternet, which discards the
        /// connection flags returned in Description.
        /// </summary>
        [DllImport("wininet")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// 检查是否更新
        /// </summary>
        /// <returns>检查结果代码</returns>
        public static int CheckNeedUpdate()
        {
            TOAD_FrameworkInfomation.CurrSysVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Returns SystemVersionCheck's code unchanged: 0 when the check finished whether or
            // not a newer version exists, -87 when the list object is missing, CLOUD_NET_ERROR for
            // other OSS errors and -1 for anything else.
            return SystemVersionCheck();
        }


        /// <summary>
        /// 是否能否连接至互联网
        /// </summary>
        /// <returns></returns>
        public static bool Isconnected()
        {
            try
            {
                // One ping with a 500 ms timeout to a fixed public host; any failure, including a
                // blocked or timed-out ping, counts as offline.
                if (PingIpOrDomainName("baidu.com"))
                {
                    return true;
                }
                else
                {
                    // A failed ping is logged here; the outer catch returns false without logging.
                    IXTATIX.Client.Log.Logger.Writer.Log("公共网络访问限制", LogLevel.Error, "系统更新");
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ping ip或者域名
        /// </summary>
        /// <param name="strIpOrDName">ip或者域名名</param>
        /// <returns></returns>
        public static bool PingIpOrDomainName(string strIpOrDName)
        {
            try
            {
                Ping objPingSender = new Ping();
                PingOptions objPinOptions = new PingOptions();
                // The echo request carries an empty payload with DontFragment set, and the 500 ms
                // timeout bounds how long this call can block.
                objPinOptions.DontFragment = true;
                string data = "";
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                int intTimeout = 500;
                PingReply objPinReply = objPingSender.Send(strIpOrDName, intTimeout, buffer, objPinOptions);
                string strInfo = objPinReply.Status.ToString();
                // Compares the status name as text, so every status other than Success, such as
                // TimedOut, yields false.
                if (strInfo == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Unresolvable names and other ping errors throw from Send and end here as false,
                // so a bad name looks the same as an unreachable host.
                return false;
            }
        }

        /// <summary>
        /// 判断是否为新版本
        /// </summary>
        /// <returns></returns>
        public static int SystemVersionCheck()
        {
            try
            {
                lock (TOAD_FrameworkInfomation.NewSysVersion)
                {
                    XmlDocument xmlSystemVar = new XmlDocument();
                    // Clearing the resolver keeps LoadXml from fetching any external DTD or entity
                    // that the downloaded text refers to.
                    xmlSystemVar.XmlResolver = null;
                    // GetObject lets OssException escape, so a missing list file or a cloud error
                    // reaches the OSS catch below rather than the general one.
                    xmlSystemVar.LoadXml(GetObject(TOAD_FrameworkInfomation.BucketName, TOAD_FrameworkInfomation.GetXmlListFileName));
                    // When the switch is off, the downloaded list is ignored: NewSysVersion is set
                    // to the running version and the method falls through to return 0.
                    if (TOAD_FrameworkInfomation.OnlineUpgradeSwitch)
                    {
                        // The customer folder inside the list comes from configuration, and an
                        // empty value falls back to the Default folder.
                        string strTableNameFilter = ConfigurationInfo.GetCompTempInfo(ConfigurationInfo.CompTemp.SystemCustom);
                        if (string.IsNullOrEmpty(strTableNameFilter))
                        {
                            strTableNameFilter = "Default";
                        }
                        // Reads the first SYSTEM_VARIABLE element, then the path type/filter/Ver
                        // beneath it; for example, type RELEASE with filter Default selects
                        // RELEASE/Default/Ver. A missing node or one with no children gives null.
                        TOAD_FrameworkInfomation.DsSysVar = ConvertXMLToDataSet(xmlSystemVar, "SYSTEM_VARIABLE", string.Concat(TOAD_FrameworkInfomation.CurrSysVersionType, @"/", strTableNameFilter, "/Ver"));
                        // No entry for this build type and customer leaves nothing to compare, so
                        // the running version is kept as the newest.
                        if (TOAD_FrameworkInfomation.DsSysVar == null)
                        {
                            TOAD_FrameworkInfomation.NewSysVersion = TOAD_FrameworkInfomation.CurrSysVersion;
                            return 0;
                        }

                        // 按版本号比较取最新版本（字符串比较时 9.0.9 会大于 9.0.10），下载也取这一版本
                        string strNewVersion = TOAD_FrameworkInfomation.DsSysVar.Tables[TOAD_FrameworkInfomation.CurrSysVersionType].AsEnumerable().Select(p => p.Field<string>("版本")).OrderBy(v => new Version(v)).Last();
                        // Both strings must parse as Version or the general catch returns -1; the
                        // same happens on the line above when the table is absent or empty.
                        Version currVersion = new Version(TOAD_FrameworkInfomation.CurrSysVersion);
                        Version newVersion = new Version(strNewVersion);
                        // Version compares component by component, so a current 9.0.9 against a
                        // newest 9.0.10 is smaller and the update fields are filled. An equal or
                        // older listed version leaves FlagIsUpdate untouched.
                        if (currVersion < newVersion)
                        {
                            TOAD_FrameworkInfomation.NewSysVersion = strNewVersion;
                            TOAD_FrameworkInfomation.FlagIsUpdate = true;
                            // The version string doubles as the folder name on the bucket and as
                            // the zip file name that NewUpdate unpacks.
                            TOAD_FrameworkInfomation.NewSysVerUrl = strNewVersion;
                            // GetSysVerInfo returns the raw notes text, or an empty string on
                            // failure. A leading UpdatedDetail: label and the spaces after it are
                            // stripped, so "UpdatedDetail:  Fixes" becomes "Fixes".
                            TOAD_FrameworkInfomation.UpdatedDetail = GetSysVerInfo(TOAD_FrameworkInfomation.NewSysVerUrl).Replace("UpdatedDetail:", "").TrimStart();
                        }
                        else
                        {
                            TOAD_FrameworkInfomation.NewSysVersion = TOAD_FrameworkInfomation.CurrSysVersion;
                        }
                        return 0;
                    }
                    else
                    {

                        TOAD_FrameworkInfomation.NewSysVersion = TOAD_FrameworkInfomation.CurrSysVersion;
                    }
                }
            }
            catch (Aliyun.OpenServices.OpenStorageService.OssException exp)
            {
                IXTATIX.Client.Log.Logger.Writer.Log(String.Format("ErrorCode:{0},Message:{1}", exp.ErrorCode, exp.Message), LogLevel.Error, "系统更新");
                // A NoSuchKey error code means the list object is absent from the bucket, and it
                // gets its own return code apart from other cloud errors.
                if (("NoSuchKey").Equals(exp.ErrorCode))
                {
                    return -87;
                }
                return (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }
            catch (Exception e)
            {
                // Any other failure, including malformed XML or version strings, resets the newest
                // version to the running one, so readers of the shared state see no newer version.
                TOAD_FrameworkInfomation.NewSysVersion = TOAD_FrameworkInfomation.CurrSysVersion;
                IXTATIX.Client.Log.Logger.Writer.Log("SystemVersionCheckError:" + e.ToString(), LogLevel.Error, "系统更新");

                return -1;

            }
            // Reached only when the online upgrade switch is off.
            return 0;

        }

        /// <summary>
        /// 转换为DataSet
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static DataSet ConvertXMLToDataSet(XmlDocument doc, XmlNode node)
        {
            try
            {
                // Returns null for a null node or one without children rather than an empty
                // DataSet.
                if (node != null && node.ChildNodes.Count > 0)
                {
                    DataSet dsCurr = new DataSet();
                    // The node is reserialized with OuterXml and read back, so the DataSet infers
                    // its tables only from that subtree.
                    XmlTextReader reader = new XmlTextReader(new StringReader(node.OuterXml));
                    dsCurr.ReadXml(reader);
                    reader = null;   //释放资源
                    return dsCurr;
                }
                return null;
            }
            catch (Exception e)
            {
                // Parse errors are logged and turned into null, which callers handle the same way
                // as a missing node.
                IXTATIX.Client.Log.Logger.Writer.Log("ConvertXMLToDataSet:" + e.ToString(), LogLevel.Error, "系统更新");
                return null;
            }
        }

        /// <summary>
        /// 转换为DataSet
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static DataSet ConvertXMLToDataSet(XmlDocument doc, string nodeName, string tj)
        {
            try
            {
                // nodeName is an XPath relative to the root element, and only the first match is
                // used.
                XmlNodeList nodes = doc.DocumentElement.SelectNodes(nodeName);
                XmlNode node = null;
                if (nodes != null && nodes.Count > 0)
                {
                    node = nodes[0];
                    // An empty tj keeps the first match itself; otherwise tj is a further path
                    // below it. A null tj throws, and the catch turns that into null.
                    if (tj.Length != 0)
                    {
                        node = nodes[0].SelectSingleNode(tj);
                    }
                }
                // Same rule as the other overload: a missing node or a leaf node yields null
                // rather than an empty DataSet.
                if (node != null && node.ChildNodes.Count > 0)
                {
                    DataSet dsCurr = new DataSet();
                    XmlTextReader reader = new XmlTextReader(new StringReader(node.OuterXml));
                    dsCurr.ReadXml(reader);
                    reader = null;   //释放资源
                    return dsCurr;
                }
                return null;
            }
            catch (Exception e)
            {
                IXTATIX.Client.Log.Logger.Writer.Log("ConvertXMLToDataSet:" + e.ToString(), LogLevel.Error, "系统更新");
                return null;
            }
        }

        public static string GetObject(string bucketName, string key)
        {
            try
            {
                // The whole object is read from the bucket, and OSS errors such as a missing key
                // propagate as OssException.
                OssObject obj = ossClient.GetObject(bucketName, key);
                // Decoded as one text in the XML's own encoding (its BOM or declaration, else UTF-8),
                // so a multi-byte character that straddles two reads stays whole whatever the system code page.
                using (XmlTextReader reader = new XmlTextReader(obj.Content) { XmlResolver = null })
                {
                    // MoveToContent skips the declaration and any leading comments, and
                    // ReadOuterXml returns only the root element, so the text handed to LoadXml
                    // carries no encoding declaration.
                    reader.MoveToContent();
                    return reader.ReadOuterXml();
                }
            }
            catch
            {
                // Rethrowing keeps the original exception type, which SystemVersionCheck uses to
                // pick its return code.
                throw;
            }
        }

        /// <summary>
        /// 判断网络是否连接可用
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectedInternet()
        {
            int Desc = 0;

            // Asks Windows for its connection state without sending any traffic, unlike
            // Isconnected; Desc receives the flags, which are discarded.
            return InternetGetConnectedState(out Desc, 0);
        }
        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        public static string GetDir(string dirName)
        {
            string dir = "";
            // Relative names land under the application base directory, and Path.Combine returns a
            // rooted dirName as it is.
            dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dirName);
            if (!Directory.Exists(dir))
            {
                // CreateDirectory also creates any missing parent folders, so a nested name such
                // as a/b works in one call.
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="key"></param>
        /// <returns></returns>
       public static long GetObjectSize(string bucketName, string key)
        {
            try
            {
                // Only the metadata is requested, so the size is known without downloading the
                // body.
                var result = ossClient.GetObjectMetadata(bucketName, key);
                return result.ContentLength;
            }
            catch (Exception)
            {
                // Any failure reports 0, so it cannot be told apart from a genuinely empty object.
                return 0;
            }
        


        }


        /// <summary>
        /// 计算分块数目
        /// </summary>
        /// <param name="fileLength">文件大小</param>
        /// <param name="partSize">期望分块大小（存储桶分块大小等于该值，最后一个块除外）</param>
        /// <returns>分块数目</returns>
        public static int CalPartCount(long fileLength, long partSize)
        {
            //计算分块数目
            int partCount = (int)(fileLength / partSize);
            // Integer division rounds down and any remainder adds one more part. For example, 10
            // bytes in parts of 4 gives 2 with remainder 2, so 3 parts; 8 bytes gives exactly 2
            // and 0 bytes gives 0. A partSize of 0 throws DivideByZeroException.
            if (fileLength % partSize != 0)
            {                
                partCount++;
            }
            return partCount;
        }

        /// <summary>
        /// 对文件进行下载
        /// </summary>
        /// <param name="bufferedStream">对象流</param>
        /// <param name="startPos">开始字节</param>
        /// <param name="endPos">结束字节</param>
        /// <param name="localFilePath">本地文件地址</param>
        /// <param name="bucketName">bucket名</param>
        /// <param name="fileKey">文件key</param>
        public static void Download(BufferedStream bufferedStream, long startPos, long endPos, string localFilePath,string bucketName,string fileKey)
        {
            Stream stream = null;
            try
            {
                // Each call asks the bucket only for the bytes between startPos and endPos, so one
                // file can be fetched as several parts.
                GetObjectRequest getObjectRequest = new GetObjectRequest(bucketName, fileKey);

                getObjectRequest.SetRange(startPos, endPos);

                var result = ossClient.GetObject(getObjectRequest);
                // Copies through a 1 MiB buffer instead of holding the whole range in memory.
                byte[] buf = new byte[1024*1024*1];
                int byteRead = 0;

                // Each part is written at its own offset in the caller's stream, so parts can
                // arrive in any order. Calls on the same stream must not overlap, because each one
                // seeks before writing.
                bufferedStream.Seek(startPos, SeekOrigin.Begin);
                stream = result.Content;
                while ((byteRead = stream.Read(buf, 0, buf.Length)) > 0)
                {
                    bufferedStream.Write(buf,0,byteRead);
                }
             
            }
            catch (Exception e)
            {
                throw e;  
            }
            finally
            {
                if (stream != null)
                {
                    // The response stream is disposed even when a read or write fails, while
                    // bufferedStream stays owned by the caller.
                    stream.Dispose();
                }
            }
        }


        /// <summary>
        /// 更新的新方法
        /// </summary>
        public static void NewUpdate()
        {
            // The local download folder under the base directory; the zip must already be there,
            // named after NewSysVerUrl, for example 9.0.10.zip.
            string strPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TOAD_FrameworkInfomation.LocalFilePathName);
            string strZipFile = string.Concat(strPath, @"\", TOAD_FrameworkInfomation.NewSysVerUrl, ".zip");
            // Extraction goes into the same folder that holds the zip.
            UnSysZip(new object[] { strZipFile, strPath });
            string strUpdateApp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TOAD_FrameworkInfomation.LocalFilePathName, TOAD_FrameworkInfomation.UpdateSysAppName);
            // If the package carries a new updater program, it is copied up to the base directory
            // over the old one and removed from the folder before being launched below.
            if (File.Exists(strUpdateApp))
            {
                File.Copy(strUpdateApp,
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TOAD_FrameworkInfomation.UpdateSysAppName), true);
                File.Delete(strUpdateApp);
            }
            // The zip is removed once it is unpacked; the extracted files stay in strPath, whose
            // path is passed as the third argument.
            File.Delete(strZipFile);

            object[] param;
            param = new object[4];
            param[0] = TOAD_FrameworkInfomation.NewSysVersion;
            // The order of these four values is the argument order on the updater's command line.
            param[1] = Process.GetCurrentProcess().ProcessName;
            // Arguments are joined with spaces, so spaces inside paths are replaced with && to
            // keep each path as one token: C:\My App\Temp becomes C:\My&&App\Temp.
            param[2] = strPath.Replace(" ", @"&&");
            param[3] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TOAD_FrameworkInfomation.ClientSysAppName).Replace(" ", @"&&");

            IXTATIX.Client.Log.Logger.Writer.Log("Update system:", LogLevel.Warn, "系统更新");
            // Only starts the updater and returns; this process keeps running afterwards.
            StartProcess(Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, TOAD_FrameworkInfomation.UpdateSysAppName), param);
            
        }

        /// <summary>
        /// 解压zip文件
        /// </summary>
        /// <param name="objPam"></param>
        public static void UnSysZip(object[] objPam)
        {
            // objPam must hold the zip path first and the target folder second; fewer elements
            // throw IndexOutOfRangeException.
            string path = objPam[0].ToString(), strZipPath = objPam[1].ToString();
            FolderZip zip = new FolderZip();
            zip.Extract(path, strZipPath, 4096);
        }

        /// <summary>
        /// 启动进程
        /// </summary>
        /// <param name="path"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool StartProcess(string path, object[] param)
        {
            try
            {
                Process pro = new Process();
                pro.StartInfo.FileName = path;
                // With UseShellExecute off, the file runs directly as an executable, and
                // CreateNoWindow keeps it from opening a console window.
                pro.StartInfo.UseShellExecute = false;
                pro.StartInfo.CreateNoWindow = true;
                string strArguments = "";
                if (null != param)
                {
                    object argument;
                    int index;
                    for (index = 0; index < param.Length; index++)
                    {
                        argument = param[index];
                        // Each value is appended with a trailing space, so four values yield "A B
                        // C D ". A null element throws, and the method returns false.
                        strArguments += argument.ToString() + " ";
                    }
                }
                if (strArguments != string.Empty)
                    strArguments = strArguments.TrimEnd(';');
                pro.StartInfo.Arguments = strArguments;
                // Start returning false means no new process was started; errors such as a missing
                // file throw and also give false.
                if (pro.Start())
                {
                    return true;
                }
                else
                {
                    return false;
                }
                
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取版本更新信息
        /// </summary>
        public static string GetSysVerInfo(string SysVerUrl)
        {
            string strRemark = "";
            int i;

            try
            {
                XmlDocument xmlSystemVar = new XmlDocument();
                xmlSystemVar.XmlResolver = null;
                // Fetches the notes file from NewSysVerFol/version/GetXmlInfoFileName. A missing
                // object throws OssException, which is logged below and turned into an empty
                // string.
                xmlSystemVar.LoadXml(GetObject(TOAD_FrameworkInfomation.BucketName, TOAD_FrameworkInfomation.NewSysVerFol + "/" + SysVerUrl + "/" + TOAD_FrameworkInfomation.GetXmlInfoFileName));
                XmlNodeList nodes = xmlSystemVar.DocumentElement.SelectNodes("SYSTEM_VARIABLE");
                if (nodes != null && nodes.Count > 0)
                {
                    //"CurrSysVersionType":   RELEASE,DEBUG
                    
                    foreach (XmlNode nodeCurr in nodes[0].SelectSingleNode(TOAD_FrameworkInfomation.CurrSysVersionType + "/Ver").ChildNodes)
                    {
                        XmlNode tempNode;
                        for (i = 0; i < nodeCurr.ChildNodes.Count; i++)
                        {
                            tempNode = nodeCurr.ChildNodes[i];
                            if (("UpdatedDetail").Equals(tempNode.Name))
                            {
                                strRemark = tempNode.InnerText;
                                return strRemark;
                            }
                        }
                    }
                }
                else
                {
                    strRemark = "";
                }
                // Empty when no UpdatedDetail element exists.
                return strRemark;
            }
            catch (Exception exp)
            {
                IXTATIX.Client.Log.Logger.Writer.Log("GetSysVerInfo:" + exp.ToString(), LogLevel.Error, "系统更新");

                strRemark = "";
                return strRemark;
            }
        }

        /// <summary>
        /// 获取本地系统版本信息
        /// </summary>
        /// <returns></returns>
      public  static string GetLocalSysVerInfo(string path)
        {
            string strNewVer="";
            try
            {
                XmlDocument xmlSystemVar = new XmlDocument();
                // Reads a local file, unlike the bucket reads above.
                xmlSystemVar.Load(path);
                // Uses type/Ver with no customer folder, unlike SystemVersionCheck; a null result
                // throws on the next line and ends in the catch with an empty string.
                DataSet ds = ConvertXMLToDataSet(xmlSystemVar, "SYSTEM_VARIABLE", TOAD_FrameworkInfomation.CurrSysVersionType + "/Ver");
                //获取最大版本版本号
                string strAppVer = ds.Tables[TOAD_FrameworkInfomation.CurrSysVersionType].AsEnumerable().Select(p => p.Field<string>("版本")).Max();
                // Notes are returned only when the highest listed version equals the running one;
                // any other version gives an empty string.
                if (new Version(TOAD_FrameworkInfomation.CurrSysVersion) == new Version(strAppVer))
                {
                    strNewVer = ds.Tables[TOAD_FrameworkInfomation.CurrSysVersionType].AsEnumerable().Select(p => p.Field<string>("UpdatedDetail")).Max();
                   
                }
                else
                {
                    strNewVer = "";
                    
                }
            }
            catch (Exception exp)
            {
                IXTATIX.Client.Log.Logger.Writer.Log("GetLocalSysVerInfo:" + exp.ToString(), LogLevel.Error, "系统更新");
                strNewVer = "";
            }
            return strNewVer;
        }

        /// <summary>
        /// True only when the highest 版本 in the local file parses to the same Version as the
        /// running build; a missing file, node or unparsable version is logged and gives false.
        /// </summary>
        public static bool IsUpdated(string path)
        {
            bool flag = false;
            try
            {
                XmlDocument xmlSystemVar = new XmlDocument();
                xmlSystemVar.Load(path);
                DataSet ds = ConvertXMLToDataSet(xmlSystemVar, "SYSTEM_VARIABLE", TOAD_FrameworkInfomation.CurrSysVersionType + "/Ver");
                string strNewVer = ds.Tables[TOAD_FrameworkInfomation.CurrSysVersionType].AsEnumerable().Select(p => p.Field<string>("版本")).Max();
                if (new Version(TOAD_FrameworkInfomation.CurrSysVersion) == new Version(strNewVer))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception exp)
            {
                IXTATIX.Client.Log.Logger.Writer.Log("IsUpdated:" + exp.ToString(), LogLevel.Error, "系统更新");

                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 保存系统版本信息
        /// </summary>
        /// <param name="SysVerUrl"></param>
        public static bool SaveSysVerInfo(string SysVerUrl)
        {
            XmlDocument xmlSystemVar;

            try
            {
                // LogPath is concatenated directly, so it must end with a path separator for the
                // file to land inside that folder.
                string xmlPath = string.Concat(TOAD_FrameworkInfomation.LogPath, TOAD_FrameworkInfomation.GetXmlInfoFileName);
                if (File.Exists(xmlPath))
                {
                    // The old file is deleted before the download, so a failed fetch leaves no
                    // local notes file and returns false.
                    File.Delete(xmlPath);
                }
                xmlSystemVar = new XmlDocument();
                xmlSystemVar.XmlResolver = null;
                xmlSystemVar.LoadXml(GetObject(TOAD_FrameworkInfomation.BucketName, TOAD_FrameworkInfomation.NewSysVerFol + "/" + SysVerUrl + "/" + TOAD_FrameworkInfomation.GetXmlInfoFileName));
                xmlSystemVar.Save(xmlPath);
                return true;
            }
            catch (Exception exp)
            {
                IXTATIX.Client.Log.Logger.Writer.Log("SaveSysVerInfo:" + exp.ToString(), LogLevel.Error, "系统更新");

                return false;
            }

        }

        /// <summary>
        /// Runs once before any static member is used, so ossClient is ready for every OSS call,
        /// with one endpoint and access key pair for the whole process.
        /// </summary>
        static  UpdateHelper()
        {
            ossClient = new OssClient("https://updates.example", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");

        }

#endregion
    }
}
