/*
 * Runs a serial query and a registration check for the sample company against the shared test
 * server and asserts both are refused, that a refusal clears the serial flag so the client asks
 * for a new check, and that the client keeps its own clock.
 */
using System;
using IXTATIX.Client.Common;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>Serial query.</summary>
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
            // A set flag with a check just now means no new check is due yet.
            TOAD_FrameworkInfomation.Serial_no_flag = true;
            TOAD_FrameworkInfomation.Serial_no_lasttime = DateTime.Now;
            Assert.False(BusinessDataBiz.IsCheckSerial());

            // cpId 52: the reply comes back 3DES-CBC encrypted and is read after decrypting.
            Assert.Equal(403, BusinessDataBiz.ClientQuerySerial(c.HGDM, c.Code, c.QYLX, c.CName, c.Phone).code);
            Assert.Equal(c.HGDM, (string)env.Last("jobCZURL")["protocol"]["hgdm"]);

            Assert.False(BusinessDataBiz.CheckZcsq(c.HGDM, c.NsrdjNo, c.Code, c.QYLX));
            Assert.Equal(c.Code, (string)env.Last("jobCZURL")["protocol"]["shxyNo"]);
            // Only the refused CheckZcsq above can have cleared the flag set before it.
            Assert.False(TOAD_FrameworkInfomation.Serial_no_flag);
            Assert.True(BusinessDataBiz.IsCheckSerial());

            // The server time is refused too: the client keeps its own clock.
            Assert.InRange(BusinessDataBiz.Serial_GetTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }
}
