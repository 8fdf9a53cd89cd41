/*
 * Checks IniFile against a fresh temp file named by a new GUID for each test instance, which
 * Dispose deletes afterwards.
 */
using System;
using System.IO;
using IXTATIX.Client.Common;
using Xunit;

namespace IXTATIX.Client.Tests
{
    public class IniFileTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        private readonly IniFile ini = new IniFile();

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void WritesAndReadsValuesAndSections()
        {
            ini.IniWriteValue("UserSign", "CName", "旧公司", path);
            // Only the case differs from the write above, so this write replaces that value
            // instead of adding a second key.
            ini.IniWriteValue("usersign", "cname", "测试公司", path);
            Assert.Equal("测试公司", ini.IniReadValue("UserSign", "CName", path));

            Assert.True(ini.IniWriteItems(path, "企业", "名称=测试公司"));
            ini.IniWriteValue("企业", "电话", "123", path);
            Assert.Equal(new[] { "名称=测试公司", "电话=123" }, ini.IniGetAllItems(path, "企业"));
        }
    }
}
