/*
 * Tests the client's messaging and logging against the shared ServerFixture of the "server"
 * collection. The fixture counts connected sockets and records what the client sends under names
 * such as "wsconnect", "ws" and "saveFeedBack", and env.Last reads the newest record back.
 * MessageCenter.GetInstance hands every test the same centre, so each test that opens the socket
 * removes its listeners and closes it in finally. It then waits for ConnectedClients to reach 0 so
 * the next test starts without a client. The logging tests point Logger.Writer.File elsewhere and
 * always restore it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXTATIX.Client.Common;
using IXTATIX.Client.Entity;
using IXTATIX.Client.Log;
using IXTATIX.Client.Service;
using IXTATIX.Client.WebSocketService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>Websocket message centre and its replies, feedback with the day's log, logging to file.</summary>
    [Collection("server")]
    public class MessagingTests
    {
        private readonly ServerFixture env;

        public MessagingTests(ServerFixture env)
        {
            this.env = env;
        }

        [Fact]
        public void PushedTaskReachesTheRegisteredHandlerWhichReplies()
        {
            // Resets the shared company configuration so values changed by an earlier test, such
            // as HGDM, do not carry into this one.
            ServerFixture.Company();
            MessageCenter center = MessageCenter.GetInstance();
            NotificationMessage got = null;
            // The handler runs off the test thread, so the test blocks on this event, for up to 10
            // seconds, before reading got.
            var received = new ManualResetEventSlim();
            WebSocketEventHandler handler = m =>
            {
                got = m;
                // BraviViaMainWindow.OnMessage answers each message through the keep-alive callback.
                ServiceHelper.WebSocketKeepAliveCallBackMsg(m.Messages[0]);
                received.Set();
            };
            // Another listener of the same type is taken off before the push: only it goes.
            WebSocketEventHandler removed = m => got = null;
            Assert.True(center.AddEventListener(ActionType.Message, handler));
            Assert.True(center.AddEventListener(ActionType.Message, removed));
            Assert.True(center.RemoveEventListener(ActionType.Message, removed));
            try
            {
                center.InitWebSocket();
                Assert.True(ServerFixture.WaitFor(() => env.Server.ConnectedClients == 1));
                Assert.Equal("qy-001", (string)env.Last("wsconnect")["decoded"]["cpcode"]);

                // The number of reply files is taken before the push so that the wait below sees a
                // file added by this reply, not an older one.
                int replies = env.Server.Files("ws").Length;
                // PushTask returns how many clients it reached, and 1 shows that only this
                // client's socket is open.
                Assert.Equal(1, env.Server.PushTask(new { msgId = "XTSV1004", sbYm = "202403", msgTitle = "报关单<下载>完成" }));
                // The server writes quotes and braces as entities; onMsgHandler turns them back.
                Assert.True(received.Wait(10000));
                SVMsgInfo task = got.Messages.Single();
                // DisplayText puts sbYm in brackets before the title, so "202403" and the title
                // give "[202403]报关单<下载>完成", with the angle brackets back as written.
                Assert.Equal("[202403]报关单<下载>完成", new GTaskEntity(task).DisplayText);

                Assert.True(ServerFixture.WaitFor(() => env.Server.Files("ws").Length > replies));
                JToken reply = env.Last("ws")["reply"];
                // The reply gives the pushed msgId back as value, along with rescode and a result
                // of "0".
                Assert.Equal(new[] { "XTSV1004", "4403960001", "0" }, new[] { (string)reply["value"], (string)reply["rescode"], (string)reply["result"] });
            }
            finally
            {
                // The listener is taken off before Close so that the shared centre does not call
                // this test's handler in a later test.
                center.RemoveEventListener(ActionType.Message, handler);
                center.Close();
            }
            Assert.True(ServerFixture.WaitFor(() => env.Server.ConnectedClients == 0));
        }

        [Fact]
        public void ChangedCompanyReconnectsOnOneSocketWhichSendsQuotedTextIntact()
        {
            ConfigEntity c = ServerFixture.Company();
            MessageCenter center = MessageCenter.GetInstance();
            try
            {
                center.InitWebSocket();
                // Both conditions are awaited so that the first ChangeKeyToConnect runs against an
                // open, registered socket.
                Assert.True(ServerFixture.WaitFor(() => center.IsAlive && env.Server.ConnectedClients == 1));
                // The same company keeps its open socket.
                center.ChangeKeyToConnect();
                Assert.True(center.IsAlive);
                // Changing HGDM on the shared config object makes the next ChangeKeyToConnect open
                // a new socket.
                c.HGDM = "4403960002";
                center.ChangeKeyToConnect();
                // The first socket is closed before the second connects: the server holds one client.
                Assert.True(ServerFixture.WaitFor(() => center.IsAlive && env.Server.ConnectedClients == 1));

                int replies = env.Server.Files("ws").Length;
                // The embedded double quotes check that the reply is built as JSON with its quotes
                // escaped, so the server reads the text back unchanged.
                const string msg = "[202403]报关单\"530120240001\"已下载";
                Assert.True(center.BGDDownloadNotify(new NotificationMessage { command = "bgd_download", msg = msg }, TOAD_RemoteResult.成功));
                Assert.True(ServerFixture.WaitFor(() => env.Server.Files("ws").Length > replies));
                Assert.Equal(msg, (string)env.Last("ws")["reply"]["msg"]);
            }
            finally
            {
                center.Close();
                // Restores the company configuration, and with it the HGDM changed above, for
                // later tests.
                ServerFixture.Company();
            }
            Assert.True(ServerFixture.WaitFor(() => env.Server.ConnectedClients == 0));
        }

        [Fact]
        public void NotifierHandlesOneMessageAtATimeAndCloseWaitsForTheQueue()
        {
            // The handler runs on the notifier's thread, so order is locked on each add.
            var order = new List<string>();
            var release = new ManualResetEventSlim();
            var secondStarted = new ManualResetEventSlim();
            Action<NotificationMessage> handler = m =>
            {
                lock (order) order.Add(m.Summary);
                // Message "1" holds the handler until release is set, which keeps the notifier
                // busy with it.
                if (m.Summary == "1") release.Wait(10000);
                else secondStarted.Set();
            };
            // Notifier is created and called only through reflection here, and its constructor
            // takes the handler action.
            Type type = typeof(MessageCenter).Assembly.GetType("IXTATIX.Client.WebSocketService.Notifier");
            object notifier = Activator.CreateInstance(type, handler);
            foreach (string summary in new[] { "1", "2" })
                type.GetMethod("Notify").Invoke(notifier, new object[] { new NotificationMessage { Summary = summary } });
            // RemoteOperating = false calls InvokeAction while "1" is being handled: "2" still waits for it.
            type.GetMethod("InvokeAction").Invoke(notifier, null);
            // No start of "2" within 500 ms shows that the second message is not handled while the
            // first is still running.
            Assert.False(secondStarted.Wait(500));
            release.Set();
            // Dispose runs on a separate task, so a Dispose that never returns fails the 10-second
            // wait instead of hanging the run. Its return must follow the handling of "2", so
            // secondStarted is already set.
            Assert.True(Task.Run(() => ((IDisposable)notifier).Dispose()).Wait(10000));
            Assert.True(secondStarted.IsSet);
            Assert.Equal(new[] { "1", "2" }, order);
        }

        [Fact]
        public void RemoteRepliesAreJsonWhateverTheTextHolds()
        {
            // The text holds quotes, a colon and a backslash, all of which must be escaped for the
            // reply to parse as JSON.
            var message = new TOAD_MessageEntity { command = "XTSV1004", cpcode = "4403960001", msg = "报关单 \"5301\" 未找到: C:\\BGD" };
            Assert.Equal(message.msg, (string)JObject.Parse(TOAD_DealMessage.BGDDownloadNotify(message, TOAD_RemoteResult.失败))["err_msg"]);
            var company = new EnterpriseInfoEntity { EnterpriseName = "[深圳]测试贸易", SocialCreditCode = "91440300MA5TEST01X", AreaCode = "14403000000", AreaName = "深圳" };
            // The brackets in the company name must reach msg_body.skp_jbxx_nsrmc unchanged.
            Assert.Equal("[深圳]测试贸易", (string)JObject.Parse(TOAD_DealMessage.CreateSKPDataJson(company, "", "0"))["msg_body"]["skp_jbxx_nsrmc"]);
        }

        [Fact]
        public void DaysLogIsUploadedWithTheSuggestion()
        {
            ServerFixture.Company();
            Assert.True(ConfigurationInfo.SaveConfiguration());
            // A marker line in the day's log, so finding it in logText shows that this log was the
            // one sent.
            Logger.Writer.Operate("上传日志测试行");

            Assert.True(new UploadLogFileService().UploadLogFile(ConfigurationInfo.CfgEntity, "意见：请改进", "2"));
            JObject kept = env.Last("saveFeedBack");
            Assert.Equal("意见：请改进", (string)kept["text"]);
            // Only the "IXTATIX_4403960001_" prefix of the log name is checked.
            Assert.StartsWith("IXTATIX_4403960001_", (string)kept["datastr"]["logName"]);
            Assert.Contains("上传日志测试行", (string)kept["datastr"]["logText"]);

            // No log file for the day (nor its folder): the upload answers false.
            string before = Logger.Writer.File;
            // A path whose folder does not exist, so the upload finds no log file for the day.
            Logger.Writer.File = Path.Combine(env.Temp, "no-log", "day.log");
            try { Assert.False(new UploadLogFileService().UploadLogFile(ConfigurationInfo.CfgEntity, "意见：请改进", "2")); }
            finally { Logger.Writer.File = before; }
        }

        [Fact]
        public void LogLinesCarryLevelCallerAndColourAndLowerLevelsAreDropped()
        {
            string before = Logger.Writer.File;
            // Writes go to a file of their own under the fixture's temp folder so the lines can be
            // read back alone.
            Logger.Writer.File = Path.Combine(env.Temp, "test.log");
            try
            {
                // The colour argument, trailing space included, is written between " <Operate,"
                // and ">", as the assertion below expects.
                Logger.Writer.Operate("报关单已上传", "#FF16FF00 ");
                Logger.Writer.Error("上传失败");
                // With Level at Error, the next Operate line falls below the level and is not
                // written.
                Logger.Writer.Level = LogLevel.Error;
                Logger.Writer.Operate("不应写出");
            }
            finally
            {
                // Restores the level and file for other tests, even if a write above throws.
                Logger.Writer.Level = LogLevel.Operate;
                Logger.Writer.File = before;
            }
            string[] lines = File.ReadAllLines(Path.Combine(env.Temp, "test.log"));
            // ReadLog (which builds WPF brushes, so it cannot run here) cuts the colour 10 characters after " <Operate,".
            Assert.Contains(lines, l => l.EndsWith(" <Operate,#FF16FF00 > 报关单已上传"));
            // Error lines carry "[Error]" and the calling class and method as Class::Method before
            // the text.
            Assert.Contains(lines, l => l.EndsWith("[Error] MessagingTests::" + nameof(LogLinesCarryLevelCallerAndColourAndLowerLevelsAreDropped) + " 上传失败"));
            Assert.DoesNotContain(lines, l => l.Contains("不应写出"));
        }
    }
}
