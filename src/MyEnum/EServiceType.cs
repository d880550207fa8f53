namespace Privonex.Startup.MyEnum
{
    /// <summary>
    /// 服务类型
    /// </summary>
    public enum EServiceType
    {
        /// <summary>
        /// soft
        /// </summary>
        soft = 0
    }
}
