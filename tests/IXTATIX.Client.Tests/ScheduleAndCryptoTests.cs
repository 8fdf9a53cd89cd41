using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using IXTATIX.Client.Common;
using IXTATIX.Client.Sign;
using IXTATIX.StandIn;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>Auto-download and card-check times, 3DES-CBC, the XML message packet.</summary>
    [Collection("server")]
    public class ScheduleAndCryptoTests
    {
        // Tuesday 5 March 2024, 10:30.
        private static readonly DateTime Now = new DateTime(2024, 3, 5, 10, 30, 0);

        [Fact]
        public void NextAutoDownloadTimeFollowsDailyWeekdayAndMonthDayRules()
        {
            // timeIndex is one above the hour; a time already passed, or equal to now, moves on a day.
            Assert.Equal(new DateTime(2024, 3, 6, 10, 0, 0), BusinessDataBiz.GetNextAutoDownTime(new DateTime(2024, 3, 5, 10, 0, 0), 0, 11));
            // dateIndex 1-6 Monday to Saturday, 7 Sunday.
            Assert.Equal(new DateTime(2024, 3, 10, 9, 0, 0), BusinessDataBiz.GetNextAutoDownTime(Now, 7, 10));
            // dateIndex 8 and up: month day dateIndex-7; a month without the day is skipped.
            Assert.Equal(new DateTime(2024, 5, 31, 9, 0, 0), BusinessDataBiz.GetNextAutoDownTime(new DateTime(2024, 4, 1), 38, 10));

            Assert.False(BusinessDataBiz.IsStartDownBgd(Now, 7));
            Assert.True(BusinessDataBiz.IsStartDownBgd(Now, 12));
            Assert.Equal(new DateTime(2024, 3, 6, 17, 0, 0), BusinessDataBiz.GetNextCheckKakTime(Now.Date.AddHours(17)));
            // Card checks: the scheduled weekday itself in the late window, the day before in the early one, never at weekends.
            Assert.True(BusinessDataBiz.IsCheckKakState(Now, 2, 20));
            Assert.True(BusinessDataBiz.IsCheckKakState(Now, 3, 5));
            Assert.False(BusinessDataBiz.IsCheckKakState(new DateTime(2024, 3, 9), 0, 20));
        }

        [Fact]
        public void CbcRoundTripsWithTheServersCipher()
        {
            // 24 UTF-8 bytes: a whole number of blocks, so a full padding block must be stripped.
            const string text = "报关单号5301-2024{}\"";
            string sent = ExtendLogic.EncodeCBCstr(text, TOAD_FrameworkInfomation.DES_YZM_Key);
            Assert.Equal(text, StandInServer.DecodeCBCstr(sent, "YOUR_DES_YZM_KEY"));

            string received = StandInServer.EncodeCBCstr(text, ServerFixture.SerialKey);
            Assert.Equal(text, ExtendLogic.DecodeCBCstr(received, TOAD_FrameworkInfomation.DES_SERIAL_Key));

            // The byte pairs under both, ExtendLogic's and BizFunction's, give back exactly the bytes
            // encrypted, no padding left over.
            byte[] key = Encoding.UTF8.GetBytes(TOAD_FrameworkInfomation.DES_YZM_Key), plain = Encoding.UTF8.GetBytes(text);
            Assert.Equal(plain, ExtendLogic.Des3DecodeCBC(key, new byte[8], ExtendLogic.Des3EncodeCBC(key, new byte[8], plain)));
            Assert.Equal(plain, BizFunction.Des3DecodeCBC(key, new byte[8], BizFunction.Des3EncodeCBC(key, new byte[8], plain)));
        }

        [Fact]
        public void MessagePacketIsXmlWithOneElementPerEntry()
        {
            var body = new XmlDocument();
            body.LoadXml(BizFunction.ConstructMsgPacket(new Dictionary<string, string> { { "HGDM", "4403960001" }, { "CName", "测试<贸易>" } }));
            Assert.Equal(new[] { "4403960001", "测试<贸易>" }, new[] { body.DocumentElement["HGDM"].InnerText, body.DocumentElement["CName"].InnerText });
        }
    }
}
