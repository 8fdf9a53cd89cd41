/*
 * Tests the update check and the cloud file download against OSS objects written straight to disk
 * under OssClient.StorageRoot. Put lays out those objects. UpdateHelper.CheckNeedUpdate reads the
 * version list and the newest version's info file, then publishes its findings in static
 * TOAD_FrameworkInfomation fields, which the assertions read directly.
 */
using System.IO;
using System.Linq;
using System.Text;
using Aliyun.OpenServices.OpenStorageService;
using IXTATIX.Client.Common;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>Update check against the OSS update folder (its download: MainWindowJobTests), a file download from the cloud folder.</summary>
    [Collection("server")]
    public class CloudTests
    {
        private readonly ServerFixture env;

        public CloudTests(ServerFixture env)
        {
            this.env = env;
        }

        /// <summary>
        /// Places the file where the OSS client reads objects: StorageRoot, then host, then bucket,
        /// then each segment of the key as a folder. It creates missing folders and returns the
        /// full path.
        /// </summary>
        private static string Put(string host, string bucket, string key, byte[] content)
        {
            string path = Path.Combine(new[] { OssClient.StorageRoot, host, bucket }.Concat(key.Split('/')).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        [Fact]
        public void UpdateIsFoundInTheVersionList()
        {
            string bucket = TOAD_FrameworkInfomation.BucketName;
            TOAD_FrameworkInfomation.CurrSysVersionType = "RELEASE";
            // Before this test writes a version list, the check answers -87, not 0.
            Assert.Equal(-87, UpdateHelper.CheckNeedUpdate());

            // Newest first; a list longer than one 1 KB read, with Chinese tags across the read boundaries.
            string versions = string.Concat(Enumerable.Range(100, 60).Reverse().Select(i => "<RELEASE><版本>9.0.0." + i + "</版本></RELEASE>"));
            // The list sits at the bucket root under GetXmlListFileName. The newest version's info
            // file sits under CKUpgradeClient, in a folder named after that version.
            Put("updates.example", bucket, TOAD_FrameworkInfomation.GetXmlListFileName,
                Encoding.UTF8.GetBytes("<ROOT><SYSTEM_VARIABLE><RELEASE><Default><Ver>" + versions + "</Ver></Default></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            Put("updates.example", bucket, "CKUpgradeClient/9.0.0.159/" + TOAD_FrameworkInfomation.GetXmlInfoFileName, Encoding.UTF8.GetBytes(
                "<ROOT><SYSTEM_VARIABLE><RELEASE><Ver><RELEASE><版本>9.0.0.159</版本><UpdatedDetail>UpdatedDetail: 修正下载</UpdatedDetail></RELEASE></Ver></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            // When an update is found, the check returns 0 and sets FlagIsUpdate. Both the version
            // and its URL folder are the version number, and UpdatedDetail is kept without its
            // label prefix.
            Assert.Equal(0, UpdateHelper.CheckNeedUpdate());
            Assert.True(TOAD_FrameworkInfomation.FlagIsUpdate);
            Assert.Equal(new[] { "9.0.0.159", "9.0.0.159", "修正下载" },
                new[] { TOAD_FrameworkInfomation.NewSysVersion, TOAD_FrameworkInfomation.NewSysVerUrl, TOAD_FrameworkInfomation.UpdatedDetail });

            // Versions compare as numbers (9.0.1.10 is above 9.0.1.9) wherever the newest stands, and its file is read in its declared encoding.
            Put("updates.example", bucket, TOAD_FrameworkInfomation.GetXmlListFileName, Encoding.UTF8.GetBytes(
                "<ROOT><SYSTEM_VARIABLE><RELEASE><Default><Ver><RELEASE><版本>9.0.1.9</版本></RELEASE><RELEASE><版本>9.0.1.10</版本></RELEASE></Ver></Default></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            Put("updates.example", bucket, "CKUpgradeClient/9.0.1.10/" + TOAD_FrameworkInfomation.GetXmlInfoFileName, Encoding.GetEncoding("gb2312").GetBytes("<?xml version=\"1.0\" encoding=\"gb2312\"?>" +
                "<ROOT><SYSTEM_VARIABLE><RELEASE><Ver><RELEASE><版本>9.0.1.10</版本><UpdatedDetail>UpdatedDetail: 版本比较</UpdatedDetail></RELEASE></Ver></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            Assert.Equal(0, UpdateHelper.CheckNeedUpdate());
            Assert.Equal(new[] { "9.0.1.10", "9.0.1.10", "版本比较" },
                new[] { TOAD_FrameworkInfomation.NewSysVersion, TOAD_FrameworkInfomation.NewSysVerUrl, TOAD_FrameworkInfomation.UpdatedDetail });
        }

        [Fact]
        public void CloudFileDownloadReplacesAnOlderLongerLocalCopy()
        {
            var dto = new OSSAccessDto { credentials = new Credentials { endPoint = "http://oss.local", bucketName = "standin-bgd", folderAddr = "qy-001/", accessKeyId = "id", accessKeySecret = "secret", securityToken = "token" } };
            Put("oss.local", "standin-bgd", "qy-001/530120240001.xml", Encoding.UTF8.GetBytes("<BGD>新</BGD>"));
            string local = Path.Combine(env.Temp, "530120240001.xml");
            File.WriteAllText(local, "<BGD>older and longer</BGD>");

            // The local copy is longer than the cloud file, so the exact match afterwards shows
            // the file was rewritten whole, with no old tail left past the new content.
            Assert.Equal(0, new BusinessDataBiz().DownLoadFileFromCloud(dto, local, "530120240001.xml"));
            Assert.Equal("<BGD>新</BGD>", File.ReadAllText(local));
        }
    }
}
