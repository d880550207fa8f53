namespace Privonex.Startup.Model
{
    /// <summary>
    /// 更新配置项
    /// </summary>
    public class ConfigItem
    {
        /// <summary>
        /// 程序文件名
        /// </summary>
        public string ExeName { get; set; }

        /// <summary>
        /// 更新标识
        /// </summary>
        public string UpdateTag { get; set; }

        /// <summary>
        /// 本地版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 程序描述
        /// </summary>
        public string DescName { get; set; }
    }
}
