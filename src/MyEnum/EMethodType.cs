namespace Privonex.Startup.MyEnum
{
    /// <summary>
    /// 服务方法
    /// </summary>
    public enum EMethodType
    {
        /// <summary>
        /// 查询更新配置
        /// </summary>
        config
    }
}
