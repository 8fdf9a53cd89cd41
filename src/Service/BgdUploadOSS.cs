/*
 * Uploads a local file to object storage with temporary credentials and reports the upload to a
 * gateway API. GetOssToken asks the gateway for credentials; its data field is what
 * UploadBgdToYDTOSS takes to put the file into a fixed bucket under a fixed prefix; NotifyResult
 * then sends the file name, under the same prefix, with its MD5. The class keeps no instance
 * state, so the shared Instance holds nothing between calls. Every method catches and logs its own
 * exceptions and returns an empty response or false instead of throwing, so callers must check the
 * result.
 */
using System;
using System.IO;
using System.Collections.Generic;

using com.ixvonex.openapi.client;
using com.ixvonex.openapi.client.policy;
using Aliyun.OpenServices.OpenStorageService;

namespace IXTATIX.Client.Service
{
    public class BgdUploadOSS
    {
        public static readonly BgdUploadOSS Instance = new BgdUploadOSS();

        /// <summary>
        /// Read again on every access, so a changed ini value applies to the next request; the
        /// third argument is the default host passed to the reader.
        /// </summary>
        public static String DEFAULT_BASEURL { get { return Common.TOAD_FrameworkInfomation.ReadIniSetting("ProServerURL", "DEFAULT_BASEURL", "gw.open.1688.com"); } }
        public const String DEFAULT_APP_KEY = "YOUR_APP_KEY";
        public const String DEFAULT_SECRET_KEY = "YOUR_SECRET_KEY";
        public const String DEFAULT_DEFAULT_NAMESPACE = "ali.intl.onetouch";
        public const int DEFAULT_DEFAULT_VERSION = 1;
        public const String GET_TOKEN_METHOD = "applyOssLoginToken";
        public const String NOTIFY_FILE_METHOD = "notifyFileImport";
        /// <summary>
        /// Used by both the upload key and the notify name, so both point at the same object:
        /// uploading C:\out\a.zip writes saas/EPORT/a.zip, and notifying with "a.zip" sends
        /// saas/EPORT/a.zip.
        /// </summary>
        public const String OSS_FILE_OBJECTNAME = "saas/EPORT/";
        public const String OSS_BUCKETNAME = "sc-drawback-saas-file";
        public const String OSS_ENDPOINT = "http://oss-cn-beijing.aliyuncs.com";
        public const String OSS_FILE_TYPE = "API_04";

        /// <summary>
        /// On any failure this returns a new OSSTokenResponse whose data is null, so check data
        /// before passing it to UploadBgdToYDTOSS.
        /// </summary>
        public OSSTokenResponse GetOssToken()
        {
            try
            {
                APIId apiId = new APIId();
                apiId.Name = GET_TOKEN_METHOD;
                apiId.NamespaceValue = DEFAULT_DEFAULT_NAMESPACE;
                apiId.Version = DEFAULT_DEFAULT_VERSION;

                ClientPolicy clientPolicy = new ClientPolicy();
                clientPolicy.ServerHost = DEFAULT_BASEURL;
                clientPolicy.AppKey = DEFAULT_APP_KEY;
                clientPolicy.SecretKey = DEFAULT_SECRET_KEY;

                // A signed POST over HTTPS that needs no user authorization and sends no
                // timestamp; NotifyResult builds the same policy.
                RequestPolicy requestPolicy = new RequestPolicy();
                requestPolicy.HttpMethod = "POST";
                requestPolicy.NeedAuthorization = false;
                requestPolicy.RequestSendTimestamp = false;
                requestPolicy.UseHttps = true;
                requestPolicy.UseSignture = true;
                requestPolicy.AccessPrivateApi = false;

                Request request = new Request();
                request.ApiId = apiId;

                SyncAPIClient syncAPIClient = new SyncAPIClient(clientPolicy);
                return syncAPIClient.send<OSSTokenResponse>(request, requestPolicy);
            }
            catch(Exception ex)
            {
                Log.Logger.Writer.Error(string.Format("获取阿里oss token中遇到异常：{0}", ex.ToString()));
                return new OSSTokenResponse();
            }
        }

        /// <summary>
        /// The param dictionary must hold notifyFileName, fileName and fileMd5; a missing key
        /// throws inside the try, so the call logs the error and returns an empty
        /// NotifyFileResponse.
        /// </summary>
        public NotifyFileResponse NotifyResult(Dictionary<string, string> param)
        {
            try
            {
                APIId apiId = new APIId();
                apiId.Name = NOTIFY_FILE_METHOD;
                apiId.NamespaceValue = DEFAULT_DEFAULT_NAMESPACE;
                apiId.Version = DEFAULT_DEFAULT_VERSION;

                ClientPolicy clientPolicy = new ClientPolicy();
                clientPolicy.ServerHost = DEFAULT_BASEURL;
                clientPolicy.AppKey = DEFAULT_APP_KEY;
                clientPolicy.SecretKey = DEFAULT_SECRET_KEY;

                RequestPolicy requestPolicy = new RequestPolicy();
                requestPolicy.HttpMethod = "POST";
                requestPolicy.NeedAuthorization = false;
                requestPolicy.RequestSendTimestamp = false;
                requestPolicy.UseHttps = true;
                requestPolicy.UseSignture = true;
                requestPolicy.AccessPrivateApi = false;

                Request request = new Request();
                request.ApiId = apiId;

                // The prefix is added here, so the caller passes the bare file name, the same part
                // UploadBgdToYDTOSS takes with Path.GetFileName.
                request.AddtionalParams["notifyFileName"] = OSS_FILE_OBJECTNAME + param["notifyFileName"];
                request.AddtionalParams["fileName"] = param["fileName"];
                request.AddtionalParams["fileMd5"] = param["fileMd5"];
                request.AddtionalParams["h"] = "h";

                SyncAPIClient syncAPIClient = new SyncAPIClient(clientPolicy);
                return syncAPIClient.send<NotifyFileResponse>(request, requestPolicy);
            }
            catch(Exception ex)
            {
                Log.Logger.Writer.Error(string.Format("通知服务器阿里OSS上传成功的结果中遇到异常：{0}", ex.ToString()));
                return new NotifyFileResponse();
            }
        }

        /// <summary>
        /// Returns true only when PutObject finishes without an exception; a null token or a
        /// missing file is caught and gives false.
        /// </summary>
        public bool UploadBgdToYDTOSS(String filePath, OSSToken token)
        {
            try
            {
                Uri ep = new Uri(OSS_ENDPOINT);
                OssClient client = new OssClient(ep, token.accessKeyId, token.accessKeySecret, token.securityToken);
                            
                // FileMode.Open requires the file to exist, and the using block closes the stream
                // once PutObject returns or throws.
                using (FileStream fs = File.Open(filePath, FileMode.Open))
                {
                    ObjectMetadata objectMeta = new ObjectMetadata();
                    objectMeta.CacheControl = "no-cache";
                    objectMeta.ContentType = "application/zip";
                    // Only the file name goes into the key, so a.zip from two different folders
                    // maps to the same key.
                    client.PutObject(OSS_BUCKETNAME, OSS_FILE_OBJECTNAME + Path.GetFileName(filePath), fs, objectMeta);
                }
            }
            catch (OssException ex)
            {
                Log.Logger.Writer.Error(string.Format("上传OSS中遇到阿里异常：{0}", ex.ToString()));
                return false;
            }
            catch (Exception ex)
            {
                Log.Logger.Writer.Error(string.Format("上传OSS中遇到异常：{0}", ex.ToString()));
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// success is a string, not a bool, so callers compare text.
    /// </summary>
    public class OSSTokenResponse
    {
        public string code;
        public OSSToken data;
        public string success;
    }
    public class OSSToken
    {
        public string accessKeyId;
        public string securityToken;
        public string accessKeySecret;
        /// <summary>
        /// Kept as received; nothing here checks it before the token is used.
        /// </summary>
        public string expiration;
    }

    public class NotifyFileResponse
    {
        public string code;
        public string data;
        public string success;
    }
}
