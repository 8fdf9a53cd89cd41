/*
 * Tests BusinessDataBiz calls against the shared fake server, which the test seeds with settings,
 * signing data and messages keyed by the company code from ServerFixture.Company.
 */
using System.Collections.Generic;
using System.Linq;
using IXTATIX.Client.Common;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>Company settings query, server messages and signing data.</summary>
    [Collection("server")]
    public class SettingsAndMessageTests
    {
        private readonly ServerFixture env;

        public SettingsAndMessageTests(ServerFixture env)
        {
            this.env = env;
        }

        [Fact]
        public void SettingsAreQueriedIntoTheConfigAndFallBackForAnUnknownCompany()
        {
            ConfigEntity c = ServerFixture.Company();
            // The server holds every setting as a string, while the config reads MoniMode "3" as
            // 3, IsEp3dComparison "1" as true and MaxFjShGs "5" as SyncFjdzsphSum 5.
            env.Server.SeedCompany(c.Code, new { Nsrsbh = c.Code, QPTdrbm = "QP01", CommunicationWay = "2", MoniMode = "3", IsEp3dComparison = "1", MaxFjShGs = "5" });

            Assert.Equal(200, BusinessDataBiz.QyPzxxQuery(c).Code);
            Assert.Equal(new object[] { "QP01", "2", 3, true, 5, 2 }, new object[] { c.QPTdrbm, c.CommunicationWay, c.MoniMode, c.IsEp3dComparison, c.SyncFjdzsphSum, c.ShcwModelHanding });

            // A company the server does not know: the settings fall back to their defaults.
            c.Code = "91440300MA5NONE00Z";
            // The unknown code gets 404, and CommunicationWay, MoniMode and IsEp3dComparison are
            // reset to "", 1 and false.
            Assert.Equal(404, BusinessDataBiz.QyPzxxQuery(c).Code);
            Assert.Equal(new object[] { "", 1, false }, new object[] { c.CommunicationWay, c.MoniMode, c.IsEp3dComparison });
        }

        [Fact]
        public void SigningDataIsListedUpdatedAndItsMessageDeletedOnTheMainServer()
        {
            ConfigEntity c = ServerFixture.Company();
            env.Server.SeedSignData(c.Code, new { fileName = "sign1.xml", path = "/a", version = "1", type = "t", md5Sign = new { sign1 = "m1" } });

            CompactPostRes list = BusinessDataBiz.Md5SignListQuery(c);
            JQDataInfo entry = list.JQDataInfo.Single();
            Assert.Equal("sign1.xml", entry.fileName);

            // The listed entry is edited and sent back, and the next query must show version "2".
            entry.version = "2";
            Assert.Equal(200, BusinessDataBiz.Md5SignListUpdate(c, entry).returncode);
            Assert.Equal("2", BusinessDataBiz.Md5SignListQuery(c).JQDataInfo.Single().version);
            // The request recorded as "Connection" carried the config's QYLX as qylx.
            Assert.Equal(c.QYLX, (string)env.Last("Connection")["data"]["qylx"]);

            env.Server.SeedMessage(new { svmsgid = "sv-1", fssj = "20240102" });
            var sms = new CompactPostRes { SVMsgInfo = new List<SVMsgInfo> { new SVMsgInfo { svmsgid = "sv-1", fssj = "20240102" } } };
            // The message sent for deletion is built locally with the seeded svmsgid, and the
            // check is that no message with that svmsgid is left.
            Assert.Equal(200, BusinessDataBiz.NotifyMsgDeleteOnMain(c, sms).returncode);
            Assert.DoesNotContain(env.Server.Messages, m => (string)m["svmsgid"] == "sv-1");
        }
    }
}
