/*
 * Exposes launcher settings as static properties, each set once on first use of the class: the ini
 * path and download folder beside the executable, the server address from the Config section's
 * ServerUrl key (empty when absent), and a ConfigItem describing the launcher itself. ServerUrl's
 * initializer reads ConfigPath, which the textual order of static initializers sets first.
 */
using Privonex.Startup.Model;
using System;
using System.Diagnostics;
using System.IO;

namespace Privonex.Startup.Common
{
    /// <summary>
    /// 启动器自身配置
    /// </summary>
    public static class StartupConfig
    {
        /// <summary>
        /// 启动配置文件
        /// </summary>
        public static string ConfigPath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini");

        /// <summary>
        /// 下载目录
        /// </summary>
        public static string DownloadFolder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download");

        /// <summary>
        /// 更新服务器地址
        /// </summary>
        public static string ServerUrl { get; set; } = new IniFileHelper(ConfigPath).ReadString("Config", "ServerUrl", string.Empty);

        /// <summary>
        /// 启动器自身的更新配置项
        /// </summary>
        public static ConfigItem SelfConfig { get; } = LoadSelfConfig();

        private static ConfigItem LoadSelfConfig()
        {
            // Location is the loaded launcher assembly's full path, and ExeName keeps only its
            // file name.
            string _SelfPath = typeof(StartupConfig).Assembly.Location;
            FileVersionInfo _Info = FileVersionInfo.GetVersionInfo(_SelfPath);
            return new ConfigItem
            {
                ExeName = Path.GetFileName(_SelfPath),
                UpdateTag = "Privonex.Startup",
                Version = _Info.FileVersion,
                DescName = _Info.FileDescription
            };
        }
    }
}
