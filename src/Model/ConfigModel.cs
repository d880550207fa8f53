using System.Collections.Generic;

namespace Privonex.Startup.Model
{
    /// <summary>
    /// 启动配置
    /// </summary>
    public class ConfigModel
    {
        /// <summary>
        /// 主程序文件名
        /// </summary>
        public string StartupName { get; set; }

        /// <summary>
        /// 启动图标
        /// </summary>
        public string StartupLogo { get; set; }

        /// <summary>
        /// 更新配置项
        /// </summary>
        public List<ConfigItem> ItemList { get; set; }
    }
}
