/*
 * Round-trips ConfigurationInfo's settings through the ini file at env.IniPath. This covers the
 * [UserSign] section, which LoadConfiguration and SaveConfiguration use, and the [CompanyTemp]
 * section, kept by SetCompTempInfo and GetCompTempInfos. Raw reads values exactly as stored, so
 * each test checks both the stored form and what loads back.
 */
using IXTATIX.Client.Common;
using IXTATIX.StandIn;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>ConfigurationInfo load/save of [UserSign] and [CompanyTemp] through IniFile.</summary>
    [Collection("server")]
    public class ConfigTests
    {
        private readonly ServerFixture env;
        private readonly IniFile ini = new IniFile();

        public ConfigTests(ServerFixture env)
        {
            this.env = env;
        }

        private string Raw(string section, string key) => ini.IniReadValue(section, key, env.IniPath);

        [Fact]
        public void FreshIniLoadsEmptyThenSavedSettingsLoadBack()
        {
            // A null key and value empty [UserSign], so the load below starts from nothing. It
            // still succeeds and leaves TimeIndex at 0.
            ini.IniWriteValue("UserSign", null, null, env.IniPath);
            ConfigurationInfo.CfgEntity = new ConfigEntity();
            Assert.True(ConfigurationInfo.LoadConfiguration());
            Assert.Equal(0, ConfigurationInfo.CfgEntity.TimeIndex);

            // SaveConfiguration takes no entity. The edits below reach the ini only because
            // Company leaves this entity as ConfigurationInfo.CfgEntity.
            ConfigEntity saved = ServerFixture.Company();
            saved.KakPWD = "卡密码88"; saved.AutoDown = true; saved.DateIndex = 3; saved.TimeIndex = 10; saved.DaysIndex = 2;
            Assert.True(ConfigurationInfo.SaveConfiguration());

            // DES fields (the card password too) are 3DES-ECB under [Keys] KEY, the others Base64; none is kept in clear.
            Assert.Equal(saved.HGDM, StandInServer.DecodeECB(Raw("UserSign", "HGDM"), ServerFixture.Key));
            Assert.Equal(saved.CName, StandInServer.DecodeECB(Raw("UserSign", "CName"), ServerFixture.Key));
            Assert.NotEqual("5Y2h5a+G56CBODg=", Raw("UserSign", "KakPWD"));
            Assert.Equal(saved.KakPWD, StandInServer.DecodeECB(Raw("UserSign", "KakPWD"), ServerFixture.Key));
            Assert.Equal("VHJ1ZQ==", Raw("UserSign", "AutoDown"));

            // A fresh entity before loading proves that the values come from the ini and not from
            // the object that was saved.
            ConfigurationInfo.CfgEntity = new ConfigEntity();
            Assert.True(ConfigurationInfo.LoadConfiguration());
            ConfigEntity loaded = ConfigurationInfo.CfgEntity;
            Assert.Equal(new object[] { saved.HGDM, saved.Code, saved.CName, saved.Phone, saved.SwCode, saved.KakPWD, true, 3, 10, 2, "qy-001", "user-001" },
                new object[] { loaded.HGDM, loaded.Code, loaded.CName, loaded.Phone, loaded.SwCode, loaded.KakPWD, loaded.AutoDown, loaded.DateIndex, loaded.TimeIndex, loaded.DaysIndex, loaded.QyId, loaded.UserGuid });

            // A card password an earlier version kept only Base64-encoded still loads, with the settings after it.
            ini.IniWriteValue("UserSign", "KakPWD", "5Y2h5a+G56CBODg=", env.IniPath);
            ConfigurationInfo.CfgEntity = new ConfigEntity();
            Assert.True(ConfigurationInfo.LoadConfiguration());
            // TimeIndex 10 loading too shows that the fallback for the older KakPWD form does not
            // stop the settings read after it.
            Assert.Equal(new object[] { "卡密码88", 10 }, new object[] { ConfigurationInfo.CfgEntity.KakPWD, ConfigurationInfo.CfgEntity.TimeIndex });
        }

        [Fact]
        public void CompanyTempRoundTripsEncrypted()
        {
            // The arguments are, in order, credit code, NsrdjNo, HGDM and SwCode, which match the
            // fields checked below.
            Assert.True(ConfigurationInfo.SetCompTempInfo("91440300MA5TEMP02Y", "440300MA5TEMP02", "4403960002", "14403000001"));

            Assert.Equal("4403960002", StandInServer.DecodeECB(Raw("CompanyTemp", "HGDM"), ServerFixture.Key));
            ConfigEntity temp = ConfigurationInfo.GetCompTempInfos();
            Assert.Equal(new[] { "91440300MA5TEMP02Y", "440300MA5TEMP02", "4403960002", "14403000001" }, new[] { temp.Code, temp.NsrdjNo, temp.HGDM, temp.SwCode });
        }
    }
}
