/*
 * Uploads and downloads objects in an Aliyun OSS bucket and queries an enterprise endpoint for
 * settings that it copies into the shared ConfigurationInfo.CfgEntity. PutObject and
 * GetObjectPartly each build a new OssClient into the static ossClient field, which DownloadPart
 * then reads, so DownloadPart works only after one of them has set it. GetObjectPartly splits an
 * object into 10 MiB byte ranges and calls DownloadPart for each range, writing it at its own
 * offset in a local file. The OSS methods return 0 on success, or an error code after logging.
 * QyPzxxQuery and QyPzxxUpdate catch and log their errors and return the response object, which
 * stays default when the call fails. GetHttpResponse rethrows its errors.
 */
#region <Using namespace>

using System;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Collections.Generic;
using System.IO;

using Aliyun.OpenServices;
using Aliyun.OpenServices.OpenStorageService;
using Newtonsoft.Json;

#endregion

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 系统运行期间不变化的数据类
    /// </summary>
    public partial class BusinessDataBiz
    {
        #region <Methods>

        /// <summary>
        /// Sends a POST to url and returns the whole response body as UTF-8 text in strResponse,
        /// using the ConnectTimeOut member as the request timeout.
        /// </summary>
        public static int GetHttpResponse(string url, out string strResponse)
        {
            int iRetCode = 0;
            strResponse = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Timeout = ConnectTimeOut;
                // No request body is written, so the POST carries only the URL and headers.
                Stream stream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
                StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("UTF-8"));
                strResponse = sr.ReadToEnd();
                sr.Close();
                stream.Close();
            }
            catch (Exception)
            {
                // The rethrow passes any network or protocol error to the caller unchanged, so the
                // returned code is 0 whenever the method returns normally.
                throw;
            }

            return (iRetCode);
        }

        /// <summary>
        /// 上传文件到阿里云
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="localFilePath">文件存放路径</param>
        /// <param name="fileKey">阿里云key格式：标准形式为দ2022-05-01.xml</param>
        /// <param name="content">文件存放内容</param>
        /// <returns></returns>
        public static int PutObject(OSSAccessDto dto,string localFilePath,string fileKey, string content = null)
        {
            // Uploads to the bucket under fileKey, either a local file or the content string, and
            // returns 0 on success, -87 or CLOUD_NET_ERROR on failure.
            int iResult = 0;
            // The client is built before the try block, so an exception from the OssClient
            // constructor reaches the caller instead of becoming an error code; it also replaces
            // the shared ossClient that DownloadPart reads.
            ossClient = new OssClient(dto.OSSEndpoint, dto.OSSAccessKeyId, dto.OSSAccessKeySecret, dto.OSSSecurityToken);
            ClientConfiguration conf = new ClientConfiguration();
            try
            {
                // A non-empty localFilePath wins over content; when both are null or empty nothing
                // is uploaded and the method still returns 0.
                if (!string.IsNullOrEmpty(localFilePath))
                {
                    using (System.IO.FileStream fs = File.Open(localFilePath, System.IO.FileMode.Open))
                    {
                        // Both upload branches set the same metadata: an XML content type and a
                        // gzip Content-Encoding header, whatever the bytes really are.
                        var meta = new ObjectMetadata();
                        meta.ContentType = "application/xml";
                        meta.ContentEncoding = "application/x-gzip";
                        ossClient.PutObject(dto.OSSBucketName, fileKey, fs, meta);
                    }
                }
                else if (!string.IsNullOrEmpty(content))
                {//文件流上传
                    // Encoding.Default is the machine's system code page, so the uploaded bytes
                    // for non-ASCII text depend on the machine that runs this.
                    using (MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(content)))
                    {
                        var meta = new ObjectMetadata();
                        meta.ContentType = "application/xml";
                        meta.ContentEncoding = "application/x-gzip";
                        ossClient.PutObject(dto.OSSBucketName, fileKey, ms, meta);
                    }
                }
            }
            catch (OssException ex)
            {
                // An OSS error whose code GetStrIsExitChar matches against "NoSuchKey" gives -87;
                // every other OSS error gives CLOUD_NET_ERROR. The error is logged with the key
                // either way.
                if (IXTATIX.Common.BaseListClass.QPublicFunctionOperation.GetStrIsExitChar("NoSuchKey", ex.ErrorCode))
                {
                    iResult = -87;//服务器返回信息错误
                }
                else
                {
                    iResult = (int)CommonStatusEnum.CLOUD_NET_ERROR;//阿里云OSS服务异常
                }
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), string.Format("阿里云服务异常，fileName={0}；异常信息：{1}", fileKey, ex.ToString()));
            }
            catch (Exception ex)
            {
                iResult = (int)CommonStatusEnum.CLOUD_NET_ERROR;//阿里云OSS服务异常
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), string.Format("阿里云服务异常，关键可能是断网了；key={0}，fileLocalPath={1}，异常信息：{2}", fileKey, localFilePath, ex.ToString()));
            }
            return iResult;
        }

        /// <summary>
        ///  分段读取文件写入本地
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="localFilePath">文件存放目录</param>
        /// <param name="fileKey">文件名称</param>
        /// <returns></returns>
        public static int GetObjectPartly(OSSAccessDto dto, string localFilePath, string fileKey)
        {
            // Downloads the object fileKey into localFilePath in ranged parts and returns 0, -87
            // when the OSS error code matches "NoSuchKey", or CLOUD_NET_ERROR for any other
            // failure.
            int iResult = 0;
            long totalSize = 0;
            int pathCount = 0;
            long start = 0;
            long end = 0;
            // 1 * 1024 * 1024 * 10 = 10485760 bytes, so each ranged request asks for at most 10
            // MiB.
            long partSize = 1 * 1024 * 1024 * 10;
            try
            {
                ossClient = new OssClient(dto.OSSEndpoint, dto.OSSAccessKeyId, dto.OSSAccessKeySecret, dto.OSSSecurityToken);
                // OpenOrCreate keeps an existing file. The SetLength call below then fixes its
                // size to the object's size.
                using (var fileStream = new FileStream(localFilePath, FileMode.OpenOrCreate))
                {
                    // Each DownloadPart call seeks this stream before writing, so the parts land
                    // at their byte offsets.
                    var bufferStream = new BufferedStream(fileStream);
                    totalSize = ossClient.GetObjectMetadata(dto.OSSBucketName, fileKey).ContentLength;
                    // 本地已有的文件截为对象的长度，不留旧文件多出的尾部
                    fileStream.SetLength(totalSize);
                    // A zero-length object gives zero parts, so the loop never runs and only the
                    // opened or created local file remains, emptied.
                    pathCount = GetFileParCount(totalSize, partSize);

                    for (var i = 0; i < pathCount; i++)
                    {
                        start = partSize * i;
                        // Range ends are inclusive. For a 26214400-byte object there are 3 parts.
                        // The last part has i = 2 and start = 20971520, and the remaining 5242880
                        // bytes are smaller than partSize, so end = 20971520 + 5242880 - 1 =
                        // 26214399.
                        end = partSize * i + (partSize < (totalSize - start) ? partSize : (totalSize - start)) - 1;
                        DownloadPart(bufferStream, start, end, dto.OSSBucketName, fileKey);
                    }
                    // The BufferedStream is never disposed, so this Flush writes its last buffered
                    // bytes before the FileStream closes; without it the end of the file would
                    // hold zeros from SetLength.
                    bufferStream.Flush();
                }
            }
            catch (OssException ex)
            {
                if (IXTATIX.Common.BaseListClass.QPublicFunctionOperation.GetStrIsExitChar("NoSuchKey", ex.ErrorCode))
                {
                    iResult = -87;//服务器返回信息错误
                }
                else
                {
                    iResult = (int)CommonStatusEnum.CLOUD_NET_ERROR;//阿里云OSS服务异常
                }
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), string.Format("阿里云服务异常，fileName={0}；异常信息：{1}", fileKey, ex.ToString()));
                
            }
            catch (WebException ex)
            {
                iResult = (int)CommonStatusEnum.CLOUD_NET_ERROR;//阿里云OSS服务异常
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), string.Format("阿里云服务异常，关键可能是断网了；key={0}，fileLocalPath={1}，异常信息：{2}", fileKey, localFilePath, ex.ToString()));
            }
            catch (IOException ex)
            {
                // An IOException here comes from the local file, for example a locked or
                // unwritable path. It still maps to CLOUD_NET_ERROR, and the log text names file
                // access.
                iResult = (int)CommonStatusEnum.CLOUD_NET_ERROR;//阿里云OSS服务异常
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), string.Format("阿里云服务异常，关键可能是操作文件失败；key={0}，fileLocalPath={1}，异常信息：{2}", fileKey, localFilePath, ex.ToString()));
            }
            catch (Exception ex)
            {
                iResult = (int)CommonStatusEnum.CLOUD_NET_ERROR;//阿里云OSS服务异常
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), string.Format("阿里云服务异常，关键可能是断网了；key={0}，fileLocalPath={1}，异常信息：{2}", fileKey, localFilePath, ex.ToString()));
            }

            return iResult;
        }
        /// <summary>
        /// 计算文件分段数
        /// </summary>
        /// <param name="fileSize">文件大小</param>
        /// <param name="partSize">每段大小</param>
        /// <returns>分段数</returns>
        private static int GetFileParCount(long fileSize, long partSize)
        {
            int count;
            // This is ceiling division. For example, 26214400 / 10485760 = 2 with a remainder,
            // giving 3 parts; exactly 20971520 gives 2, and 0 gives 0.
            if (fileSize % partSize == 0)
                count = (int)(fileSize / partSize);
            else
                count = (int)(fileSize / partSize) + 1;
            return count;
        }

        /// <summary>
        /// 分段获取文件file
        /// </summary>
        /// <param name="memory">写入的流</param>
        /// <param name="start">开始位置</param>
        /// <param name="end">结束位置</param>
        /// <param name="bucketName">桶</param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static void DownloadPart(Stream memory, long start, long end, string bucketName, string key)
        {
            // Fetches bytes start..end of key through the shared ossClient and copies them into
            // memory at offset start, reading 1 MiB at a time. Any error is rethrown to
            // GetObjectPartly, which turns it into a return code.
            Stream stream = null;
            try
            {
                var getObjectRequest = new GetObjectRequest(bucketName, key);
                // SetRange takes an inclusive range, so end - start + 1 bytes come back.
                getObjectRequest.SetRange(start, end);
                var ossObject = ossClient.GetObject(getObjectRequest);
                var readBytes = new byte[1048576];
                var readBytesCount = 0;
                // Seeking to start before writing makes each part's position independent of which
                // parts were written before it.
                memory.Seek(start, SeekOrigin.Begin);
                stream = ossObject.Content;
                while ((readBytesCount = stream.Read(readBytes, 0, readBytes.Length)) > 0)
                {
                    memory.Write(readBytes, 0, readBytesCount);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The finally block closes the response content stream even when the copy throws,
                // so the connection is released before the exception leaves the method.
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// 获取企业端接口-压缩后申报返回值
        /// </summary>
        /// <returns>接口返回实体类</returns>
        public static CompactPostRes QyPzxxQuery(ConfigEntity configInfo)
        {
            // Posts the enterprise query to Hx and, on a 200 reply, parses Result into Data and
            // copies its fields into ConfigurationInfo.CfgEntity; a failure returns a default or
            // partly filled CompactPostRes.
            CompactPostRes compactPostRes = new CompactPostRes();
            try
            {
                string hxPara = GetQyPzxxQueryPara(configInfo);
                // An empty parameter string from GetQyPzxxQueryPara skips the request, and nothing
                // in the configuration is reset.
                if (null != hxPara && !string.IsNullOrEmpty(hxPara))
                {
                    IDictionary<string, string> par = new Dictionary<string, string>();
                    par.Add("url", hxPara);
                    // These fields are reset to defaults before the call, so an empty reply, a
                    // non-200 code or an exception leaves the defaults in place. QPTdrbm and
                    // IsInit are not reset and keep their earlier values in those cases.
                    ConfigurationInfo.CfgEntity.CommunicationWay = string.Empty;
                    ConfigurationInfo.CfgEntity.QTdrbm = string.Empty;
                    ConfigurationInfo.CfgEntity.QPTdrmc = string.Empty;
                    ConfigurationInfo.CfgEntity.EnterpriseURL = string.Empty;
                    ConfigurationInfo.CfgEntity.CollateSnapshotDate = string.Empty;
                    ConfigurationInfo.CfgEntity.IsEp3dComparison = false;
                    ConfigurationInfo.CfgEntity.Jump = true;
                    ConfigurationInfo.CfgEntity.MoniMode = 1;
                    ConfigurationInfo.CfgEntity.SyncFjdzsphSum = 0;
                    ConfigurationInfo.CfgEntity.SyncFjdzsphIndex = 1;
                    ConfigurationInfo.CfgEntity.ShcwModelHanding = 2;
                    ConfigurationInfo.CfgEntity.OpenKafkaCloudService = 0;
                    ConfigurationInfo.CfgEntity.KafkaBootstrapServers = string.Empty;
                    string responseJson = HttpPost(BusinessDataBiz.Hx, par, 30000);
                    if (!string.IsNullOrEmpty(responseJson))
                    {
                        compactPostRes = DeserializeJsonToObject<CompactPostRes>(responseJson);
                        if (compactPostRes.Code == 200)
                        {
                            compactPostRes.Data = DeserializeJsonToObject<Pzxx>(compactPostRes.Result);
                            // QPTdrbm falls back to its current value when the reply is empty,
                            // while the string fields after it fall back to an empty string.
                            ConfigurationInfo.CfgEntity.QPTdrbm = (!string.IsNullOrEmpty(compactPostRes.Data.QPTdrbm) ? compactPostRes.Data.QPTdrbm : ConfigurationInfo.CfgEntity.QPTdrbm);
                            ConfigurationInfo.CfgEntity.CommunicationWay = (!string.IsNullOrEmpty(compactPostRes.Data.CommunicationWay) ? compactPostRes.Data.CommunicationWay : string.Empty);
                            ConfigurationInfo.CfgEntity.QTdrbm = (!string.IsNullOrEmpty(compactPostRes.Data.QTdrbm) ? compactPostRes.Data.QTdrbm : string.Empty);
                            ConfigurationInfo.CfgEntity.QPTdrmc = (!string.IsNullOrEmpty(compactPostRes.Data.QPTdrmc) ? compactPostRes.Data.QPTdrmc : string.Empty);
                            ConfigurationInfo.CfgEntity.EnterpriseURL = (!string.IsNullOrEmpty(compactPostRes.Data.EnterpriseURL) ? compactPostRes.Data.EnterpriseURL : string.Empty);
                            ConfigurationInfo.CfgEntity.CollateSnapshotDate = (!string.IsNullOrEmpty(compactPostRes.Data.CollateSnapshotDate) ? compactPostRes.Data.CollateSnapshotDate : string.Empty);
                            // IsEp3dComparison becomes true only when the value is non-empty and
                            // GetStrIsExitChar matches "1" in it.
                            ConfigurationInfo.CfgEntity.IsEp3dComparison = (!string.IsNullOrEmpty(compactPostRes.Data.IsEp3dComparison) && IXTATIX.Common.BaseListClass.QPublicFunctionOperation.GetStrIsExitChar("1", compactPostRes.Data.IsEp3dComparison)) ? true : false;
                            ConfigurationInfo.CfgEntity.Jump = true;
                            // int.Parse throws on a non-numeric value. The catch below then logs
                            // it, and every later field keeps the default set before the request.
                            ConfigurationInfo.CfgEntity.MoniMode = (!string.IsNullOrEmpty(compactPostRes.Data.MoniMode) ? int.Parse(compactPostRes.Data.MoniMode) : 1);
                            ConfigurationInfo.CfgEntity.SyncFjdzsphSum = (!string.IsNullOrEmpty(compactPostRes.Data.MaxFjShGs) ? int.Parse(compactPostRes.Data.MaxFjShGs) : 0);
                            ConfigurationInfo.CfgEntity.SyncFjdzsphIndex = (!string.IsNullOrEmpty(compactPostRes.Data.DqFjShBs) ? int.Parse(compactPostRes.Data.DqFjShBs) : 1);
                            ConfigurationInfo.CfgEntity.ShcwModelHanding = (!string.IsNullOrEmpty(compactPostRes.Data.ShcwModelHanding) ? int.Parse(compactPostRes.Data.ShcwModelHanding) : 2);//申报出库2.0功能模块启用
                            ConfigurationInfo.CfgEntity.OpenKafkaCloudService = (!string.IsNullOrEmpty(compactPostRes.Data.OpenKafkaCloudService) ? int.Parse(compactPostRes.Data.OpenKafkaCloudService) : 0);
                            ConfigurationInfo.CfgEntity.KafkaBootstrapServers = (!string.IsNullOrEmpty(compactPostRes.Data.KafkaBootstrapServers) ? compactPostRes.Data.KafkaBootstrapServers : string.Empty);
                            // isInit is "1" once the first sync is done (QyPzxxUpdate writes it).
                            ConfigurationInfo.CfgEntity.IsInit = "1".Equals(compactPostRes.Data.isInit);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), ex.ToString());
            }
            return compactPostRes;
        }

        /// <summary>
        /// 获取企业端请求参数
        /// </summary>
        /// <param name="configInfo">配置文件实例</param>
        /// <returns>企业端请求参数</returns>
        private static string GetQyPzxxQueryPara(ConfigEntity configInfo)
        {
            // Builds the JSON request body for QyPzxxQuery from configInfo, or returns an empty
            // string if anything throws, for example when configInfo is null.
            string str = "";
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                Dictionary<string, string> par = new Dictionary<string, string>();
                parameters.Add("QPTdrbm", configInfo.QPTdrbm );
                parameters.Add("Nsrsbh", configInfo.Nsrsbh);
                parameters.Add("Nsrmc", configInfo.Nsrmc);
                parameters.Add("ExeVersionFile", configInfo.ZxbbhExetxt);
                string hxpara = JsonConvert.SerializeObject(parameters);
                // The appSecret literal is appended after the serialized JSON, then every space in
                // the whole string becomes "+". For example, a Nsrmc of "a b" is sent as "a+b".
                hxpara = (hxpara + "YOUR_APP_SECRET").Replace(" ", "+");
                par.Add("appSecret", "YOUR_APP_SECRET");
                par.Add("token", LogHelper.MD5.ToUpper());
                par.Add("hxpara", hxpara);
                // The result is an outer JSON object whose hxpara value is the inner string with
                // its quotes escaped, and QyPzxxQuery sends it as the "url" entry.
                str = JsonConvert.SerializeObject(par);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), ex.ToString());
                str = "";
            }
            return str;
        }
        #endregion
        /// <summary>
        /// 获取企业端接口-获取返回值2
        /// </summary>
        /// <returns>接口返回实体类</returns>
        public static CompactPostRes QyPzxxUpdate(ConfigEntity configInfo)
        {
            // Posts configInfo.GetHxUrlQyPzxxQuery to Hx and returns the deserialized reply. It
            // does not parse Result and does not change ConfigurationInfo.CfgEntity.
            CompactPostRes compactPostRes = new CompactPostRes();
            try
            {
                string hxUrl = configInfo.GetHxUrlQyPzxxQuery;
                // A null or empty URL, an empty reply or any exception all give back the default
                // CompactPostRes created above.
                if (null != hxUrl && !string.IsNullOrEmpty(hxUrl))
                {
                    IDictionary<string, string> par = new Dictionary<string, string>();
                    par.Add("url", hxUrl);
                    string responseJson = HttpPost(BusinessDataBiz.Hx, par, 30000);
                    if (!string.IsNullOrEmpty(responseJson))
                    {
                        compactPostRes = DeserializeJsonToObject<CompactPostRes>(responseJson);
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteLogMes(LogHelper.ErrorMesType.Exception, new BusinessDataBiz(), ex.ToString());
            }
            return compactPostRes;
        }
    }
}
