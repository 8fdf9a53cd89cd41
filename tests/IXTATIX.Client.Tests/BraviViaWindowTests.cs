using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using IXTATIX.Client.WebSocketService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>
    /// B jobs of BraviViaMainWindow through the calls its handlers make (the window itself is WPF):
    /// websocket push (OnMessage), the remote loop's upload (UploadBgdCxxt), the serial check
    /// (CheckSerial_BraviVia) and the KAK password save (SaveKAKPWD / Kak_Check_Before).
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

        private static string Ini(string section, string key) => new IniFile().IniReadValue(section, key, TOAD_FrameworkInfomation.IniFilePath);

        [Fact]
        public void PushedTaskIsAnsweredAndTheRefreshedListOpensItsPopup()
        {
            ConfigEntity c = ServerFixture.Company();
            c.UserName = "bv-op";
            string guid = env.Server.SeedMessage(new { msgId = "XTSV1004", sbYm = "202401", qyId = c.QyId, msgTitle = "加签确认" });
            MessageCenter center = MessageCenter.GetInstance();
            SVMsgInfo pushed = null;
            var received = new ManualResetEventSlim();
            // OnMessage: only the signed-in user's messages; the reply goes back through the keep-alive callback.
            WebSocketEventHandler onMessage = m =>
            {
                foreach (SVMsgInfo item in m.Messages.Where(i => i.UserName == ConfigurationInfo.CfgEntity.UserName))
                {
                    pushed = item;
                    ServiceHelper.WebSocketKeepAliveCallBackMsg(item);
                }
                received.Set();
            };
            center.AddEventListener(ActionType.Message, onMessage);
            try
            {
                center.InitWebSocket();
                Assert.True(ServerFixture.WaitFor(() => env.Server.ConnectedClients == 1));
                int replies = env.Server.Files("ws").Length;
                env.Server.PushTask(new { msgId = "XTSV1004", UserName = "other", ywId = "b0" }, new { msgId = "XTSV1004", UserName = "bv-op", ywId = "b1" });
                Assert.True(received.Wait(10000));
                Assert.Equal("b1", pushed.BusinessId);
                Assert.True(ServerFixture.WaitFor(() => env.Server.Files("ws").Length == replies + 1));
                Assert.Equal("XTSV1004", (string)env.Last("ws")["reply"]["value"]);
            }
            finally
            {
                center.RemoveEventListener(ActionType.Message, onMessage);
                center.Close();
            }

            // getWebSocketResult → ServiceHelper.GetWebSocketService: the server's list becomes tasks whose
            // StartFunction picks the pop-up on double-click (dealGMessage).
            CompactPostRes list = BusinessDataBiz.NotifyMsgQuery(c, string.Empty, "BraviViaMainWindow");
            Assert.Equal(200, list.code);
            var task = new GTaskEntity(list.SVMsgInfo.Single(m => m.Guid == guid));
            Assert.True(Enum.TryParse(task.StartFunction.MsgId, out MsgId id));
            Assert.Equal(MsgId.XTSV1004, id);
        }

        [Fact]
        public void RemoteLoopUploadsTheDownloadedMessagesAndReportsAFailureBack()
        {
            ConfigEntity c = ServerFixture.Company();
            // doCmd: one SBXX per identity, with its name "subject office taxpayer date 1".
            var data = new List<string> { Declaration };
            var names = new List<string> { c.QyId + " " + c.SwCode + " " + c.Code + " 20240105 1" };
            int count = 0, errcount = 0;
            BusinessDataBiz.GetBgdNumInfo(data, ref count, ref errcount);
            Assert.Equal(new[] { 1, 1 }, new[] { count, errcount });
            Assert.True(BusinessDataBiz.SerialUploadBgdNoNew(c, data, names, "true"));
            string kept = env.Server.Files("queryStatus").Last().Replace(".json", "");
            Assert.Equal(Declaration, File.ReadAllText(Path.Combine(kept, names[0])));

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
            // Window_Loaded: with no configured day the start does not switch to an immediate download.
            Assert.False(now.Day >= c.BGD_Up_Auto_Day);

            new IniFile().IniWriteValue("UserSign", "BGD_Up_Auto_Day", "1", TOAD_FrameworkInfomation.IniFilePath);
            Assert.True(ConfigurationInfo.LoadConfiguration());
            Assert.True(now.Day >= ConfigurationInfo.CfgEntity.BGD_Up_Auto_Day);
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

        [Fact]
        public void SerialCheckIsRefusedSoTheDownloadStops()
        {
            ConfigEntity c = ServerFixture.Company();
            new IniFile().IniWriteValue("CPXX", "CPUUID", BizFunction.DESEncrypt("SERIAL-BV-001", TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);
            string serialCode = BizFunction.DESDecrypst(Ini("CPXX", "CPUUID"), TOAD_FrameworkInfomation.KEY);
            Assert.Equal("SERIAL-BV-001", serialCode);
            // Both queries are refused: Serial_no_flag goes false and cmd_loginCompleted stops before doCmd.
            Assert.NotEqual(200, BusinessDataBiz.ClientQuerySerial(c.HGDM, c.Code, c.QYLX, c.CName, serialCode, "QUERY_TYPE_1", "").code);
            Assert.NotEqual(200, BusinessDataBiz.ClientQuerySerial(c.HGDM, c.Code, c.QYLX, c.CName, serialCode, "QUERY_TYPE_2", "QUERY_FLAG").code);
            JObject refused = env.Last("jobCZURL");
            Assert.True((bool)refused["refused"]);
            Assert.Contains("SERIAL-BV-001", refused.ToString());
        }

        [Fact]
        public void KakPasswordIsSavedEncryptedAndReadBack()
        {
            // SaveConfigInfo → SaveKAKPWD and PARAMETER/CLEAR_LOG_UIN; Kak_Check_Before and BGDLoadTimer_InDownLoad read them.
            new IniFile().IniWriteValue("KAK", "KakPWD", BizFunction.DESEncrypt("87654321", TOAD_FrameworkInfomation.KEY), TOAD_FrameworkInfomation.IniFilePath);
            new IniFile().IniWriteValue("PARAMETER", "CLEAR_LOG_UIN", "87654321", TOAD_FrameworkInfomation.IniFilePath);
            Assert.NotEqual("87654321", Ini("KAK", "KakPWD"));
            Assert.Equal("87654321", BizFunction.DESDecrypst(Ini("KAK", "KakPWD"), TOAD_FrameworkInfomation.KEY));
            Assert.Equal("87654321", Ini("PARAMETER", "CLEAR_LOG_UIN"));
            // The placeholder key that a missing [Keys] KEY leaves is refused by 3DES: nothing is stored then.
            Assert.ThrowsAny<Exception>(() => BizFunction.DESEncrypt("87654321", "YOUR_DES_KEY"));
        }
    }
}
