using System;
using System.Security.Cryptography;
using System.Text;
using IXTATIX.Client.Common;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>S2 serial query, S3 SMS code and login record.</summary>
    [Collection("server")]
    public class AccountTests
    {
        private readonly ServerFixture env;

        public AccountTests(ServerFixture env)
        {
            this.env = env;
        }

        [Fact]
        public void SerialQueryIsRefusedAndFlagsAskForANewCheck()
        {
            ConfigEntity c = ServerFixture.Company();
            TOAD_FrameworkInfomation.Serial_no_flag = true;
            TOAD_FrameworkInfomation.Serial_no_lasttime = DateTime.Now;
            Assert.False(BusinessDataBiz.IsCheckSerial());

            // cpId 52: the reply comes back 3DES-CBC encrypted and is read after decrypting.
            Assert.Equal(403, BusinessDataBiz.ClientQuerySerial(c.HGDM, c.Code, c.QYLX, c.CName, c.Phone).code);
            Assert.Equal(c.HGDM, (string)env.Last("jobCZURL")["protocol"]["hgdm"]);

            Assert.False(BusinessDataBiz.CheckZcsq(c.HGDM, c.NsrdjNo, c.Code, c.QYLX));
            Assert.Equal(c.Code, (string)env.Last("jobCZURL")["protocol"]["shxyNo"]);
            Assert.False(TOAD_FrameworkInfomation.Serial_no_flag);
            Assert.True(BusinessDataBiz.IsCheckSerial());

            // The server time is refused too: the client keeps its own clock.
            Assert.InRange(BusinessDataBiz.Serial_GetTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SmsCodeIsSentAndOnlyTheSentCodeValidates()
        {
            ConfigEntity c = ServerFixture.Company();
            Assert.True(BusinessDataBiz.SendMessage(c.Phone));
            string code = env.Server.SmsCode(c.Phone);
            Assert.NotNull(code);

            string wrong = code == "000000" ? "111111" : "000000";
            Assert.False(BusinessDataBiz.ValidateMessage(c.Phone, wrong, c.CName, c.HGDM, c.Code, c.QYLX, ""));
            Assert.True(BusinessDataBiz.ValidateMessage(c.Phone, code, c.CName, c.HGDM, c.Code, c.QYLX, ""));

            Assert.Equal(200, BusinessDataBiz.UplodeLoginInfo(c.HGDM, c.Code, c.CName, c.QYLX, c.Phone).code);
            var login = env.Last("AddPopenidMapUrl");
            // Signed with HMAC-MD5 under the ini's [Keys] HttpCenterKeyString.
            string signed = "{\"method\":\"w.v9.authService.everyEntryAuthentication.get\",\"ywlx\":\"AddPopenidMap\"}" + c.HGDM + c.Phone;
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes("test-http-center-key")))
                Assert.Equal(BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))).Replace("-", "").ToLower(), (string)login["sign"]);
        }
    }
}
