/*
 * Walks the client's dialog steps end to end against the test server, in the order named in the
 * comments: SMS login, the settings login, registration, the first sync, the invoice-number
 * receipt and the message popups. Each test first sets ConfigurationInfo.CfgEntity, because the
 * save and query calls read or fill that shared entity. Results are checked through the request
 * log via fixture.Last, the server's seeded stores, or the ini file the client writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using IXTATIX.Client.Common;
using IXTATIX.StandIn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    [Collection("server")]
    public class DialogJobTests
    {
        private readonly ServerFixture fixture;
        private readonly StandInServer server;

        public DialogJobTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            // The server is kept separately so tests can seed areas, messages and sign data and
            // read its stores.
            server = fixture.Server;
        }

        [Fact]
        public void SmsLogin_SendsValidatesConfirmsSavesAndRecordsLogin()
        {
            var config = new ConfigEntity { HGDM = "3100000001", Code = "91310000MA1FL0001X", CName = "测试贸易有限公司", QYLX = "1", Phone = "13800000001" };
            // The company's record, as the client writes it (BraviViaUserLogin's save)
            ConfigurationInfo.CfgEntity = config;
            // The company's record must exist on the server before QyPzxxQuery can confirm it
            // below.
            Assert.Equal(200, BusinessDataBiz.QyPzxxUpdate(config).code);

            // btnYZM_Click → SendMessageThread; the user reads the code the stand-in "texts" on its console
            var console = new StringWriter();
            // The SMS code appears only on the console, so Console.Out is captured and restored in
            // finally even if SendMessage throws.
            TextWriter stdout = Console.Out;
            Console.SetOut(console);
            try { Assert.True(BusinessDataBiz.SendMessage(config.Phone)); } finally { Console.SetOut(stdout); }
            // The output is split on the phone's SMS prefix, and the piece after the last prefix
            // is the newest code.
            string code = console.ToString().Split(new[] { "SMS to " + config.Phone + ": " }, StringSplitOptions.None).Last().Trim();
            // LoginThread: a wrong code is refused, the sent one accepted
            Assert.False(BusinessDataBiz.ValidateMessage(config.Phone, "000000" == code ? "111111" : "000000", config.CName, config.HGDM, config.Code, config.QYLX, config.Khjlh));
            Assert.True(BusinessDataBiz.ValidateMessage(config.Phone, code, config.CName, config.HGDM, config.Code, config.QYLX, config.Khjlh));
            // GetNsrsbhCName: the server confirms the company whose record the client wrote, and no other
            Assert.NotEqual(200, BusinessDataBiz.QyPzxxQuery(new ConfigEntity { Code = "91310000MA1FL9999X", CName = config.CName }).Code);
            CompactPostRes company = BusinessDataBiz.QyPzxxQuery(config);
            Assert.Equal(200, company.Code);
            Assert.Equal(config.Code, company.Data.shxyNo);
            Assert.Equal(config.CName, company.Data.qyMc);
            Assert.True(ConfigurationInfo.SaveConfiguration());
            Assert.Equal(200, BusinessDataBiz.UplodeLoginInfo(config.HGDM, config.Code, config.CName, config.QYLX, config.Phone).code);
            // AddPopenidMapUrl is the route that UplodeLoginInfo's record is logged under.
            var login = fixture.Last("AddPopenidMapUrl");
            Assert.Equal(config.HGDM, (string)login["hgdm"]);
            // The login record is signed with HMAC-MD5 under the ini's [Keys] HttpCenterKeyString.
            string signed = "{\"method\":\"w.v9.authService.everyEntryAuthentication.get\",\"ywlx\":\"AddPopenidMap\"}" + config.HGDM + config.Phone;
            // The expected sign is HMAC-MD5 over the fixed JSON followed by HGDM and phone,
            // written as lowercase hex without dashes.
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes("test-http-center-key")))
                Assert.Equal(BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))).Replace("-", "").ToLower(), (string)login["sign"]);

            // GetDayCountThread: the saved phone is what the serial query sends (AccountTests: the licence server refuses it)
            Assert.Equal(config.Phone, BizFunction.DESDecrypst(new IniFile().IniReadValue("UserSign", "Phone", TOAD_FrameworkInfomation.IniFilePath), TOAD_FrameworkInfomation.KEY));
        }

        [Fact]
        public void BraviViaLogin_UpdatesTheServerSettingsThenSaves()
        {
            var config = new ConfigEntity { HGDM = "3100000002", Code = "91310000MA1FL0002X", CName = "乙公司", SwCode = "13100000000", UserName = "op", SkpPWD = "123456", KakPWD = "12345678",
                Mail = "op@example.com", Xthxsb = true, ServiceStartTime = 3, InvType = 2 };
            ConfigurationInfo.CfgEntity = config;
            // Window_Loaded: the service-platform password is open where the area's online service is
            server.SeedArea(config.SwCode);
            // Only after SeedArea does the area's SwCode appear among the online areas.
            Assert.Contains(config.SwCode, BusinessDataBiz.GetOnlineAreas());
            // Login_Click: QyPzxxUpdate must answer 200 before the settings are saved
            Assert.Equal(200, BusinessDataBiz.QyPzxxUpdate(config).code);
            Assert.True(ConfigurationInfo.SaveConfiguration());
            // The card password is stored 3DES-encrypted, so it is decoded with the fixture's key
            // for comparison.
            Assert.Equal(config.KakPWD, StandInServer.DecodeECB(new IniFile().IniReadValue("UserSign", "KakPWD", TOAD_FrameworkInfomation.IniFilePath), ServerFixture.Key));
            // The server's record holds what the dialog edited
            Pzxx record = BusinessDataBiz.QyPzxxQuery(config).Data;
            // The server stores the values as strings: Xthxsb true becomes 1, ServiceStartTime 3
            // becomes 3 and InvType 2 becomes 2.
            Assert.Equal(new[] { "op", "123456", "12345678", "op@example.com", "1", "3", "2" },
                new[] { record.userName, record.skpmm, record.kakmm, record.dzyx, record.xthxsb, record.fwqdsj, record.invType });
        }

        [Fact]
        public void Registration_DecodesUserInfoAndRecordsTheLogin()
        {
            // The registration page's #qylx holds the user info, 3DES-CBC under DES_YZM_Key.
            string page = StandInServer.EncodeCBCstr("{\"hgdm\":\"3100000003\",\"shxydm\":\"91310000MA1FL0003X\",\"qymc\":\"丙公司\",\"qylx\":\"2\",\"mobile\":\"13800000003\",\"userguid\":\"u3\",\"qyId\":\"q3\"}",
                TOAD_FrameworkInfomation.DES_YZM_Key);
            // Decoding with the same key reverses EncodeCBCstr, and the JSON keys map one to one
            // onto UserInfoPostRes fields.
            var user = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfoPostRes>(BizFunction.DecodeCBCstr(page, TOAD_FrameworkInfomation.DES_YZM_Key));
            Assert.Equal("丙公司", user.qymc);

            // UploadUserinfo: after the serial query (refused, AccountTests) the company is saved and the login recorded
            ConfigurationInfo.CfgEntity = new ConfigEntity { HGDM = user.hgdm, Code = user.shxydm, CName = user.qymc, QYLX = user.qylx, Phone = user.mobile, QyId = user.qyId };
            Assert.True(ConfigurationInfo.SaveConfiguration());
            Assert.Equal(200, BusinessDataBiz.UplodeLoginInfo(user.hgdm, user.shxydm, user.qymc, user.qylx, user.mobile).code);
            // The login record carries the credit code as shxyNo.
            Assert.Equal(user.shxydm, (string)fixture.Last("AddPopenidMapUrl")["shxyNo"]);
        }

        [Fact]
        public void FirstSync_UploadsTheDeclarationsThenMarksTheCompanyInitialised()
        {
            var config = new ConfigEntity { HGDM = "3100000004", Code = "91310000MA1FL0004X", CName = "丁公司", QyId = "q4" };
            ConfigurationInfo.CfgEntity = config;
            // doShowSyncData: SerialUploadBgdNoNew, then IsInit and QyPzxxUpdate. COption.dll (the card vendor's)
            // is not on this machine: TestSerialSignState fails and the files go inline.
            var data = new System.Collections.Generic.List<string> { "<BGD><NO>310120240000000001</NO></BGD>" };
            var names = new System.Collections.Generic.List<string> { config.Code + @"\20240101\20240131\20240201000000.xml" };
            // With the files sent inline, SerialUploadBgdNoNew answers true once the server has
            // taken them.
            Assert.True(BusinessDataBiz.SerialUploadBgdNoNew(config, data, names, "1"));
            JObject kept = fixture.Last("queryStatus");
            // The inline upload is logged under queryStatus with this ywlx, the same route the OSS
            // path notice in BgdUploadTests uses.
            Assert.Equal("updateYwBgdClpathForBravivia", (string)kept["ywlx"]);
            Assert.Equal(config.NsrdjNo, (string)kept["param"]["shxyNo"]);
            // The name holds folders joined by backslashes, but the server keeps the file under
            // its final segment alone, beside the logged request.
            Assert.Equal(data[0], File.ReadAllText(Path.Combine(server.Files("queryStatus").Last().Replace(".json", ""), "20240201000000.xml")));
            config.IsInit = true;
            Assert.Equal(200, BusinessDataBiz.QyPzxxUpdate(config).code);

            // The next registration's QyPzxxQuery reads it back, so KakPWDCheckCallback skips the first sync
            ConfigurationInfo.CfgEntity = new ConfigEntity { Code = config.Code };
            // QyPzxxQuery fills the entity it is given, so IsInit shows up on the fresh CfgEntity
            // that holds only the credit code.
            Assert.Equal(200, BusinessDataBiz.QyPzxxQuery(ConfigurationInfo.CfgEntity).Code);
            Assert.True(ConfigurationInfo.CfgEntity.IsInit);
        }

        [Fact]
        public void ExportReceipt_ExportsTheListToXlsxAndImportsTheFilledInvoiceNumbers()
        {
            var config = new ConfigEntity { Code = "91310000MA1FL0005X", QyId = "q5", UserGuid = "u5" };
            ConfigurationInfo.CfgEntity = config;
            var pending = new System.Collections.Generic.List<InvNoBgd> { new InvNoBgd { bgdNo = "310120240000000005", ljDate = "2024-01-05", htNo = "HT-5" } };
            // This first update seeds a row without an invoice number, which is what
            // InvnoNullBgdQuery lists.
            Assert.Equal(200, BusinessDataBiz.InvnoBgdUpdate(config, pending).code);

            // hlk_out_Click: the pending list into the .xlsx the user saves
            CompactPostRes res = BusinessDataBiz.InvnoNullBgdQuery(config);
            Assert.Equal(200, res.HttpStatusCode);
            // A new GUID name keeps runs from colliding, and the file is deleted as soon as it has
            // been read back.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            UserInfo.InvNoBgdExcel.Write(path, res.InvNoBgdNoList);

            // btnLoad_Click: the picked .xlsx back to the server
            var rows = UserInfo.InvNoBgdExcel.Read(path);
            File.Delete(path);
            Assert.Equal(new[] { "310120240000000005", "2024-01-05", "HT-5" }, new[] { rows[0].bgdNo, rows[0].ljDate, rows[0].htNo });
            // Only invNo changes, so the second update adds the number to the row that already
            // exists.
            rows[0].invNo = "INV-5";
            Assert.Equal(200, BusinessDataBiz.InvnoBgdUpdate(config, rows).code);
            // After the update, the query returns exactly one row, and it carries the entered
            // number.
            Assert.Equal("INV-5", BusinessDataBiz.InvnoNullBgdQuery(config).InvNoBgdNoList.Single().invNo);
        }

        [Fact]
        public void MessagePopups_ConfirmAndRejectUpdateThenDeleteTheMessage()
        {
            var config = new ConfigEntity { Code = "91310000MA1FL0006X", CName = "戊公司", SkpPWD = "123456", QyId = "q6", UserGuid = "u6" };
            ConfigurationInfo.CfgEntity = config;
            // SeedMessage returns the message's Guid, which is later used to confirm the delete.
            string sb = server.SeedMessage(new { msgId = "XTSV2001", sbYm = "202401", qyId = "q6", msgTitle = "申报确认" });
            string sign = server.SeedMessage(new { msgId = "XTSV1004", sbYm = "202401", qyId = "q6", msgTitle = "加签确认" });
            // The sign data is keyed by credit code and period, which is what Md5SignListQuery
            // reads.
            server.SeedSignData(config.Code, new { sbYm = "202401", fileName = "sign.xml", path = "202401/sign.xml", version = "1", type = "1" });

            // BraviViaConfirmSBViewModel: Loaded → QueryDataWork; Cancel → RejectSubmit with the reason
            var sbPost = BusinessDataBiz.NotifyMsgQuery(config, MsgId.XTSV2001.ToString(), "");
            Assert.Equal(200, sbPost.code);
            // The list is cut down to this one message so that the update and delete below act on
            // it alone.
            var sbMsg = sbPost.SVMsgInfo.Single(m => m.sbYm == "202401");
            sbPost.SVMsgInfo.Clear();
            sbPost.SVMsgInfo.Add(sbMsg);
            Assert.Equal(200, BusinessDataBiz.NotifyMsgUpdate(config, sbPost, "金额不符", "").code);
            // The reason may sit at any depth of the logged request, so Find searches the whole
            // tree.
            Assert.Equal("金额不符", Find(fixture.Last("QueryAndUpdatePzxxNoSignUrl"), "FailureReason"));
            Assert.Equal(200, BusinessDataBiz.NotifyMsgDelete(config, sbPost).code);
            Assert.DoesNotContain(server.Messages, m => (string)m["Guid"] == sb);

            // BraviViaConfirmSignViewModel: Loaded → LoadSignInfo; OK → CheckSKPInfo → BraviViaConfirmSign
            var signPost = BusinessDataBiz.NotifyMsgQuery(config, string.Empty, "Md5Sign");
            // An empty msgId with the Md5Sign type returns the sign messages, and the XTSV1004 one
            // is picked from them.
            var signMsg = signPost.SVMsgInfo.Single(m => m.msgId == "XTSV1004");
            var signData = BusinessDataBiz.Md5SignListQuery(config).JQDataInfo.Single(j => j.sbYm == "202401");
            string errMsg = string.Empty;
            // CheckSKPInfo reports problems through errMsg, so an empty string means the checks
            // passed.
            BusinessDataBiz.CheckSKPInfo(ref errMsg);
            Assert.Equal(string.Empty, errMsg);
            Assert.Equal(200, BusinessDataBiz.Md5SignListUpdate(config, signData).returncode);
            signPost.SVMsgInfo.Clear();
            signPost.SVMsgInfo.Add(signMsg);
            Assert.Equal(200, BusinessDataBiz.NotifyMsgUpdate(config, signPost, string.Empty, string.Empty).code);
            Assert.Equal(200, BusinessDataBiz.NotifyMsgDelete(config, signPost).code);
            Assert.DoesNotContain(server.Messages, m => (string)m["Guid"] == sign);
        }

        /// <summary>
        /// The $.. path searches all depths for the name and returns the first match as a string,
        /// or null when none exists.
        /// </summary>
        private static string Find(JToken t, string name) =>
            t.SelectTokens("$.." + name).Select(v => (string)v).FirstOrDefault();
    }
}
