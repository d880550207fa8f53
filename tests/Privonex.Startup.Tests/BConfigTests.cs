/*
 * Tests BConfig's ini round trip with throwaway temp files. Loading should read only the Config
 * section, fill each item's Version and DescName, append the launcher's own item and give null for
 * a missing file. Saving should leave other sections intact.
 */
using Privonex.Startup.BLL;
using Privonex.Startup.Common;
using Privonex.Startup.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Privonex.Startup.Tests
{
    public class BConfigTests
    {
        static string NewIniPath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        [Fact]
        public void LoadConfig_ReadsVersionsAndAddsSelf()
        {
            string _Exe = Path.GetFileName(typeof(BConfigTests).Assembly.Location);
            string _Path = NewIniPath();
            // The first item names the test assembly so its real file version can be compared.
            // UpdateTag "a=1" checks that values containing '=' survive, and the StartupName in
            // [Other] must be ignored.
            File.WriteAllText(_Path, "[Other]\nStartupName=x\n[Config]\nStartupName=Main.exe\nItemList=[{\"ExeName\":\"" + _Exe + "\",\"UpdateTag\":\"a=1\"},{\"ExeName\":\"Missing.exe\",\"UpdateTag\":\"b\"}]\n");

            ConfigModel _Config = new BConfig().LoadConfig(_Path);

            Assert.Equal("Main.exe", _Config.StartupName);
            Assert.Equal(new[] { "a=1", "b", StartupConfig.SelfConfig.UpdateTag }, _Config.ItemList.Select(c => c.UpdateTag));
            Assert.Equal(FileVersionInfo.GetVersionInfo(typeof(BConfigTests).Assembly.Location).FileVersion, _Config.ItemList[0].Version);
            Assert.Equal("1.0.0.1", _Config.ItemList[1].Version);
            Assert.Equal("Missing.exe", _Config.ItemList[1].DescName);
            Assert.Null(new BConfig().LoadConfig(NewIniPath()));
        }

        [Fact]
        public void SaveConfig_IsReadAgainByLoadConfig()
        {
            string _Path = NewIniPath();
            File.WriteAllText(_Path, "[Config]\nStartupName=Old.exe\nStartupLogo=logo.png\n\n[Other]\nItemList=x\n");
            ConfigModel _Model = new ConfigModel { StartupName = "Main.exe", ItemList = new List<ConfigItem> { new ConfigItem { ExeName = "A.exe", UpdateTag = "a" } } };

            Assert.True(new BConfig().SaveConfig(_Model, _Path));
            ConfigModel _Config = new BConfig().LoadConfig(_Path);

            Assert.Equal("Main.exe", _Config.StartupName);
            // The model leaves StartupLogo null, yet logo.png is expected back, so a null value
            // must not overwrite the stored key.
            Assert.Equal("logo.png", _Config.StartupLogo);
            Assert.Equal(new[] { "a", StartupConfig.SelfConfig.UpdateTag }, _Config.ItemList.Select(c => c.UpdateTag));
            Assert.Contains("ItemList=x", File.ReadAllLines(_Path));
        }
    }
}
