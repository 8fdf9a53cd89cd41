using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Aliyun.OpenServices.OpenStorageService;
using ICSharpCode.SharpZipLib.Zip;
using IXTATIX.Client.Common;
using IXTATIX.Client.Log;
using IXTATIX.Client.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>
    /// Scheduled download, upload after the queue download, manual file upload, online
    /// update, suggestion and error report: the calls their handlers make that touch no WPF type, in the
    /// handlers' order.
    /// </summary>
    [Collection("server")]
    public class MainWindowJobTests
    {
        private const string Declaration = "<data><bgd><head><fpdm>530120240007</fpdm><ljrq>20240105</ljrq></head><fphx>3</fphx></bgd></data>";

        private readonly ServerFixture env;

        public MainWindowJobTests(ServerFixture env)
        {
            this.env = env;
        }

        private static void Put(string key, byte[] content)
        {
            string path = Path.Combine(new[] { OssClient.StorageRoot, "updates.example", TOAD_FrameworkInfomation.BucketName }.Concat(key.Split('/')).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }

        [Fact]
        public void DownloadedQueueIsUploadedToTheServerAndTheSoapService()
        {
            // The timer's download (BgdUpTimer_Elapsed) sets the command as IsAuto; the queue end sets code 200.
            ConfigEntity c = ServerFixture.Company();
            Expand expand = TOAD_FrameworkInfomation.BGD_Up_Expand = new Expand { CPCODE = c.HGDM };
            expand.IsAuto = TOAD_FrameworkInfomation.BgdInterfaceCommandAuto;
            List<string> downloaded = new List<string> { Declaration };
            List<string> rows = new List<string> { c.Nsrsbh + ",2024-01-01,2024-01-31," + DateTime.Now.ToString("yyyyMMddHHmmss") + ",成功" };
            expand.CODE = "200";

            // HnBGD_UP: count, mark the numbers on the company server, then send the files through SOAP.
            int importCount = 0, newCount = 0;
            BusinessDataBiz.GetBgdNumInfo(downloaded, ref importCount, ref newCount);
            Assert.Equal(new[] { 1, 1 }, new[] { importCount, newCount });
            CompactPostRes marked = BusinessDataBiz.SerialUploadBgdNo(expand.CPCODE, c.Code, c.Phone, c.UserGuid, BusinessDataBiz.GetBgdNoList(downloaded), downloaded, rows);
            Assert.Equal(200, marked.code);
            Assert.Equal("530120240007003", (string)env.Last("generatorNo")["body"][0]["bgdNo"]);

            expand.FILE = downloaded.Select(p => Convert.ToBase64String(Encoding.UTF8.GetBytes(p))).ToList();
            JObject reply = new BgdUpWebService().BGD_UP(expand);
            JObject result = JObject.Parse(reply["BGD_UPResult"].ToString());
            Assert.Equal("2000", (string)JObject.Parse(result["DATA_MODEL"].ToString())["Response"]["RTN_CODE"]);
            Assert.Equal("2000", (string)JArray.Parse(JObject.Parse(result["MSG"].ToString())["Data"].ToString())[0]["BINPUTFLAG"]);

            // The SOAP service received the command and the code under their one name each, and the file.
            JObject sent = JObject.Parse(File.ReadAllText(env.Server.Files("ycsb").Last()));
            JObject sentExpand = (JObject)sent["request"]["SERVICE"]["HEAD"]["EXPAND"];
            Assert.Equal(new[] { "1200", "200", c.HGDM }, new[] { (string)sentExpand["COMMAND"], (string)sentExpand["CODE"], (string)sentExpand["CPCODE"] });
            Assert.Null(sentExpand["IsAuto"]);
            Assert.Equal(Declaration, (string)sent["files"][0]);
        }

        [Fact]
        public void ScheduledDownloadTimeAndRangeComeFromTheSavedSettings()
        {
            ConfigEntity c = ServerFixture.Company();
            c.AutoDown = true; c.DateIndex = 0; c.TimeIndex = 9; c.DaysIndex = 3;
            Assert.True(ConfigurationInfo.SaveConfiguration());
            ConfigurationInfo.CfgEntity = new ConfigEntity();
            Assert.True(ConfigurationInfo.LoadConfiguration());
            ConfigEntity loaded = ConfigurationInfo.CfgEntity;

            // KakAutoDown: daily (DateIndex 0) at TimeIndex-1 o'clock; BgdUpTimer_Elapsed downloads DaysIndex+1 days back.
            DateTime now = new DateTime(2024, 3, 5, 10, 30, 0);
            Assert.True(loaded.AutoDown);
            Assert.Equal(new DateTime(2024, 3, 6, 8, 0, 0), BusinessDataBiz.GetNextAutoDownTime(now, loaded.DateIndex, loaded.TimeIndex));
            Assert.Equal(3, loaded.DaysIndex);
            // The button with no hour set runs once on a download day.
            Assert.True(BusinessDataBiz.IsStartDownBgd(now, loaded.DateIndex));
        }

        [Fact]
        public void ManualFileIsPostedUnderItsOwnRowAndAnUnreachableSoapServiceFailsTheUpload()
        {
            // MyUpload.Upload without OSS: the file's text, the company's HGDM and a row of its own (tax number, file name, time).
            ConfigEntity c = ServerFixture.Company();
            string file = Path.Combine(env.Temp, "manual.xml");
            File.WriteAllText(file, Declaration);
            List<string> data = new List<string> { File.ReadAllText(file) };
            string row = c.Nsrsbh + "," + Path.GetFileName(file) + "," + DateTime.Now.ToString("yyyyMMddHHmmss") + ",成功";
            Expand expand = new Expand { CPCODE = c.HGDM, CODE = "200", MSG = "", COMMAND = TOAD_FrameworkInfomation.BgdInterfaceCommandSd };

            // HnBGD_UP: with the last download's rows (none) nothing reaches the company server; with its own row the file does.
            Assert.NotEqual(200, BusinessDataBiz.SerialUploadBgdNo(expand.CPCODE, c.Code, c.Phone, c.UserGuid, BusinessDataBiz.GetBgdNoList(data), data, new List<string>()).code);
            Assert.Equal(200, BusinessDataBiz.SerialUploadBgdNo(expand.CPCODE, c.Code, c.Phone, c.UserGuid, BusinessDataBiz.GetBgdNoList(data), data, new List<string> { row }).code);
            Assert.Equal(Declaration, File.ReadAllText(Path.Combine(env.Server.Files("generatorNo").Last().Replace(".json", ""), row)));

            // The SOAP service unreachable: BGD_UP throws, HnBGD_UP answers false and dealTask shows 报文上传失败.
            expand.FILE = data.Select(p => Convert.ToBase64String(Encoding.UTF8.GetBytes(p))).ToList();
            IniFile ini = new IniFile();
            string servicePath = ini.IniReadValue("YCSB", "SERVICE_PATH", TOAD_FrameworkInfomation.IniFilePath);
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            ini.IniWriteValue("YCSB", "SERVICE_PATH", "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/way/ycsb", TOAD_FrameworkInfomation.IniFilePath);
            closed.Stop();
            try
            {
                Assert.ThrowsAny<WebException>(() => new BgdUpWebService().BGD_UP(expand));
            }
            finally
            {
                ini.IniWriteValue("YCSB", "SERVICE_PATH", servicePath, TOAD_FrameworkInfomation.IniFilePath);
            }
        }

        [Fact]
        public void OnlineUpdateDownloadsThePackageUnderTheNameTheUpdaterUnzips()
        {
            const string version = "99.0.0.2";
            TOAD_FrameworkInfomation.CurrSysVersionType = RunParameters.FormalEnvir;
            TOAD_FrameworkInfomation.NewSysVerUrl = TOAD_FrameworkInfomation.NewSysVersion = version;
            Put(TOAD_FrameworkInfomation.NewSysVerFol + "/" + version + "/" + TOAD_FrameworkInfomation.GetXmlInfoFileName, Encoding.UTF8.GetBytes(
                "<ROOT><SYSTEM_VARIABLE><RELEASE><Ver><RELEASE><版本>" + version + "</版本><UpdatedDetail>新版本</UpdatedDetail></RELEASE></Ver></RELEASE></SYSTEM_VARIABLE></ROOT>"));
            MemoryStream package = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(package) { IsStreamOwner = false })
            {
                zip.PutNextEntry(new ZipEntry("IXTATIX.Client.Update.txt"));
                byte[] content = Encoding.UTF8.GetBytes(new string('更', 9000));
                zip.Write(content, 0, content.Length);
            }
            Put(TOAD_FrameworkInfomation.NewSysVerFol + "/" + version + "/" + version + ".zip", package.ToArray());

            // OnlineUpdate.DownloadZip: keep the version info, then the 10240-byte ranges of <ver>.zip, then NewUpdate.
            Assert.True(UpdateHelper.SaveSysVerInfo(version));
            string key = TOAD_FrameworkInfomation.NewSysVerFol + "/" + version + "/" + version + ".zip";
            string local = UpdateHelper.GetDir(TOAD_FrameworkInfomation.LocalFilePathName) + @"\" + version + ".zip";
            long size = UpdateHelper.GetObjectSize(TOAD_FrameworkInfomation.BucketName, key);
            using (FileStream file = new FileStream(local, FileMode.OpenOrCreate))
            {
                BufferedStream buffered = new BufferedStream(file);
                for (int i = 0; i < UpdateHelper.CalPartCount(size, 10240); i++)
                {
                    UpdateHelper.Download(buffered, 10240L * i, 10240L * i + Math.Min(10240L, size - 10240L * i) - 1, local, TOAD_FrameworkInfomation.BucketName, key);
                }
                buffered.Flush();
            }
            Assert.Equal(package.ToArray(), File.ReadAllBytes(local));
            // NewUpdate opens <temp dir>\<ver>.zip to unzip it (FolderZip, Windows paths), then deletes it.
            UpdateHelper.NewUpdate();
            Assert.False(File.Exists(local));
            // The reminder after the restart reads the kept info: this build is not the new version.
            Assert.False(UpdateHelper.IsUpdated(TOAD_FrameworkInfomation.LogPath + TOAD_FrameworkInfomation.GetXmlInfoFileName));
        }

        [Fact]
        public void SuggestionKeepsTheContactAndTheErrorReportCarriesTheLoggersFile()
        {
            ConfigEntity c = ServerFixture.Company();
            // MakeSuggestion "提出意见": the contact details are kept under the keys the dialog reads back.
            ConfigurationInfo.SetCompTempInfo("Phone", c.Phone);
            ConfigurationInfo.SetCompTempInfo("UserName", "张三");
            ConfigurationInfo.SetCompTempInfo("CName", c.CName);
            ConfigEntity prefill = ConfigurationInfo.GetCompTempInfos();
            Assert.Equal(new[] { c.Phone, "张三", c.CName }, new[] { prefill.Phone, prefill.UserName, prefill.CName });

            // Error report ("错误报告", AUTOUPLOAD on close): the log sent is the file the logger is writing.
            string before = Logger.Writer.File;
            Logger.Writer.File = Path.Combine(env.Temp, "running.log");
            try
            {
                Logger.Writer.Operate("错误报告测试行");
                Assert.True(new UploadLogFileService().UploadLogFile(prefill, "网页获取报关单失败", "AUTOUPLOAD"));
                JObject kept = env.Last("saveFeedBack");
                Assert.Equal("AUTOUPLOAD", (string)kept["datastr"]["typeid"]);
                Assert.Contains("错误报告测试行", (string)kept["datastr"]["logText"]);
            }
            finally
            {
                Logger.Writer.File = before;
            }
        }
    }
}
