/*
 * Uploads the locally backed-up data to cloud storage. The method checks the storage credentials,
 * prepares a Cloud folder under DBDestPath, lets GetXMLDate produce the archive there, then
 * fetches the cloud file list and hands it to UpLoadFile, whose code is returned.
 */
using System.Collections.Generic;
using System.IO;
using IXTATIX.Client.Log;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 数据云备份
    /// </summary>
    public static class DataBackOrRestore
    {
        /// <summary>
        /// 把已备份到 DBDestPath 的数据压缩后上传至云端（TOAD_FrameworkInfomation.ossAccessInfo 的账号），
        /// 静默时只保留最新一份。serials：账号、两个密码、登记号、企业类型、代办类型、企业名称。
        /// 返回 0 成功，其余为 GetXMLDate / 上传的错误码
        /// </summary>
        public static int BackToCloud(bool isSilent, List<string> serials)
        {
            OSSAccessDto dto = TOAD_FrameworkInfomation.ossAccessInfo;
            // Without credentials no work is done, and the caller gets CLOUD_NET_ERROR (-89).
            if (dto == null || dto.credentials == null)
            {
                return (int)CommonStatusEnum.CLOUD_NET_ERROR;
            }
            // The serials list is only used here, for this log line; an empty list throws.
            Logger.Writer.Info("云备份：" + serials[serials.Count - 1]);
            string zipFolder = Path.Combine(TOAD_FrameworkInfomation.DBDestPath, "Cloud");
            Directory.CreateDirectory(zipFolder);
            // Slot 2 is a result code that GetXMLDate writes back; it starts at 0 and any other
            // value aborts the upload.
            object[] obj = new object[] { zipFolder, isSilent, 0 };
            BusinessDataBiz.GetXMLDate(obj);
            if ((int)obj[2] != 0)
            {
                return (int)obj[2];
            }
            List<string> cloudFiles;
            // The return value is ignored; only the out list feeds the upload.
            BusinessDataBiz.GetCloudFileList(dto, out cloudFiles, isSilent);
            return BusinessDataBiz.UpLoadFile(cloudFiles, isSilent);
        }
    }
}
