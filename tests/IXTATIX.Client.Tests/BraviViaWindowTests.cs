using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>
    /// Jobs of BraviViaMainWindow through the calls its handlers make (the window itself is WPF):
    /// the task list's refresh (getWebSocketResult), the remote loop (cmd_downloadReportsByXml, doCmd),
    /// a fresh start (Window_Loaded, Auto_DownloadIn) and the manual download (getRes).
    /// </summary>
    [Collection("server")]
    public class BraviViaWindowTests
    {
        private const string Declaration = "<data><bgd><head><fpdm>530120240002</fpdm><ljrq>20240105</ljrq></head><fphx>1</fphx></bgd></data>";

        private readonly ServerFixture env;

        public BraviViaWindowTests(ServerFixture env)
        {
            this.env = env;
        }

        [Fact]
        public void RefreshedTaskListOpensEachMessagesPopup()
        {
            ConfigEntity c = ServerFixture.Company();
            string guid = env.Server.SeedMessage(new { msgId = "XTSV1004", sbYm = "202401", qyId = c.QyId, msgTitle = "加签确认" });

            // getWebSocketResult → ServiceHelper.GetWebSocketService: the server's list becomes tasks whose
            // StartFunction picks the pop-up on double-click (dealGMessage).
            CompactPostRes list = BusinessDataBiz.NotifyMsgQuery(c, string.Empty, "BraviViaMainWindow");
            Assert.Equal(200, list.code);
            var task = new GTaskEntity(list.SVMsgInfo.Single(m => m.Guid == guid));
            Assert.True(Enum.TryParse(task.StartFunction.MsgId, out MsgId id));
            Assert.Equal(MsgId.XTSV1004, id);
        }

        [Fact]
        public void RemoteLoopReportsAFailureBack()
        {
            ConfigEntity c = ServerFixture.Company();
            // A failed automatic job answers the download message as XTJL1002 with the error text.
            string guid = env.Server.SeedMessage(new { msgId = "XTSV1001", qyId = c.QyId, msgTitle = "请下载报关单" });
            CompactPostRes mi = BusinessDataBiz.NotifyMsgQuery(c, string.Empty, "true");
            SVMsgInfo mm = mi.SVMsgInfo.First(m => m.msgId == MsgId.XTSV1001.ToString());
            mm.msgId = MsgId.XTJL1002.ToString();
            mi.SVMsgInfo.Clear();
            mi.SVMsgInfo.Add(mm);
            Assert.Equal(200, BusinessDataBiz.NotifyMsgUpdate(c, mi, string.Empty, "下载中断").code);
            JToken update = env.Last("QueryAndUpdatePzxxNoSignUrl");
            Assert.Contains(guid, update.SelectTokens("$..Guid").Select(t => (string)t));
            Assert.Equal("下载中断", (string)update.SelectTokens("$..ErrorMsg").First());
        }

        [Fact]
        public void FreshStartNeitherThrowsNorDownloadsAtOnce()
        {
            // A new ini: no [UserSign] schedule (TimeIndex 0) and no BGD_Up_Auto_Day.
            new IniFile().IniWriteValue("UserSign", null, null, TOAD_FrameworkInfomation.IniFilePath);
            ConfigurationInfo.CfgEntity = new ConfigEntity();
            Assert.True(ConfigurationInfo.LoadConfiguration());
            ConfigEntity c = ConfigurationInfo.CfgEntity;
            DateTime now = DateTime.Now;
            // Auto_DownloadIn (from Window_Loaded's ChangeAutoInterval): no download hour, so the timer is armed
            // at its longest interval, whose ticks only reload the settings.
            Assert.True((BusinessDataBiz.GetNextAutoDownTime(now, c.DateIndex, c.TimeIndex) - now).TotalMilliseconds > TOAD_FrameworkInfomation.Timer_Interval_Max);
            // Window_Loaded downloads at once from BGD_Up_Auto_Day of the month on: unset, no day of a month is it.
            Assert.True(c.BGD_Up_Auto_Day > 31);
            new IniFile().IniWriteValue("UserSign", "BGD_Up_Auto_Day", BizFunction.EncodeBase64("20"), TOAD_FrameworkInfomation.IniFilePath);
            Assert.True(ConfigurationInfo.LoadConfiguration());
            Assert.Equal(20, ConfigurationInfo.CfgEntity.BGD_Up_Auto_Day);
        }

        [Fact]
        public void DownloadOfSeveralMonthsUploadsOneFilePerMonth()
        {
            ConfigEntity c = ServerFixture.Company();
            // Force_PreLog's month rows, each with getRes's identity; cmd_downloadReportsByXml names each reply by its row.
            var rows = new[] { "2024-01-31", "2024-02-29" }.Select(end => new Dictionary<string, string>
            {
                { "KAKLX", "2" }, { "ALKEYSJSWJG", c.SwCode }, { "ALKEYNSRSBH", c.Code }, { "bdate", end.Substring(0, 8) + "01" }, { "edate", end }
            });
            var names = rows.Select(row => BusinessDataBiz.GetBgdFileName(c.QyId, row)).ToList();
            var data = new List<string> { Declaration, Declaration.Replace("0002", "0003") };
            // UploadBgdCxxt (manual): every month's file arrives under its own name.
            Assert.True(BusinessDataBiz.SerialUploadBgdNoNew(c, data, names, "false"));
            string kept = env.Server.Files("queryStatus").Last().Replace(".json", "");
            Assert.Equal(data, names.Select(name => File.ReadAllText(Path.Combine(kept, name))));
        }

        [Fact]
        public void RemoteLoopDropsTheQueueAfterSixNetworkErrorsInARow()
        {
            // cmd_downloadReportsByXml's catch counts each failure; only a good querySBInfo reply clears the count.
            int errors = 0;
            for (int i = 0; i < 3; i++)
                Assert.True(BusinessDataBiz.CountNetError(ref errors, false));
            BusinessDataBiz.CountNetError(ref errors, true);
            for (int i = 0; i < 6; i++)
                Assert.True(BusinessDataBiz.CountNetError(ref errors, false));
            // The seventh failure in a row drops the queue instead of retrying the same identity.
            Assert.False(BusinessDataBiz.CountNetError(ref errors, false));
        }
    }
}
