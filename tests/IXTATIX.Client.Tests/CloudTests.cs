using System.IO;
using System.Linq;
using System.Text;
using Aliyun.OpenServices.OpenStorageService;
using IXTATIX.Client.Common;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>S10 update check against the OSS update folder (its download: MainWindowJobTests).</summary>
    [Collection("server")]
    public class CloudTests
    {
        private readonly ServerFixture env;

        public CloudTests(ServerFixture env)
        {
            this.env = env;
        }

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
            Assert.Equal(-87, UpdateHelper.CheckNeedUpdate());

            // Newest first; a list longer than one 1 KB read, with Chinese tags across the read boundaries.
            string versions = string.Concat(Enumerable.Range(100, 60).Reverse().Select(i => "<RELEASE><版本>9.0.0." + i + "</版本></RELEASE>"));
            Put("updates.example", bucket, TOAD_FrameworkInfomation.GetXmlListFileName,
                Encoding.UTF8.GetBytes("<ROOT><SYSTEM_VARIABLE><RELEASE><Default><Ver>" + versions + "</Ver></Default></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            Put("updates.example", bucket, "CKUpgradeClient/9.0.0.159/" + TOAD_FrameworkInfomation.GetXmlInfoFileName, Encoding.UTF8.GetBytes(
                "<ROOT><SYSTEM_VARIABLE><RELEASE><Ver><RELEASE><版本>9.0.0.159</版本><UpdatedDetail>UpdatedDetail: 修正下载</UpdatedDetail></RELEASE></Ver></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            Assert.Equal(0, UpdateHelper.CheckNeedUpdate());
            Assert.True(TOAD_FrameworkInfomation.FlagIsUpdate);
            Assert.Equal(new[] { "9.0.0.159", "9.0.0.159", "修正下载" },
                new[] { TOAD_FrameworkInfomation.NewSysVersion, TOAD_FrameworkInfomation.NewSysVerUrl, TOAD_FrameworkInfomation.UpdatedDetail });
        }
    }
}
