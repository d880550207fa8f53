namespace Privonex.Startup.Model.Response
{
    /// <summary>
    /// 服务器更新配置
    /// </summary>
    public class Res_Config
    {
        /// <summary>
        /// 最新版本
        /// </summary>
        public string vc { get; set; }

        /// <summary>
        /// 更新包下载地址
        /// </summary>
        public string uup { get; set; }
    }
}
