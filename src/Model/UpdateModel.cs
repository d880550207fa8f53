namespace Privonex.Startup.Model
{
    /// <summary>
    /// 更新模型
    /// </summary>
    public class UpdateModel
    {
        /// <summary>
        /// 本地更新配置项
        /// </summary>
        public ConfigItem LocalConfig { get; set; }

        /// <summary>
        /// 服务器更新配置
        /// </summary>
        public Response.Res_Config UpdateConfig { get; set; }
    }
}
