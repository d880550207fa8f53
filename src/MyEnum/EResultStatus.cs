namespace Privonex.Startup.MyEnum
{
    /// <summary>
    /// 接口返回结果状态
    /// </summary>
    public enum EResultStatus
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 成功但有失败
        /// </summary>
        SuccessWithFailure,
        /// <summary>
        /// 失败
        /// </summary>
        Failure,
        /// <summary>
        /// 系统错误
        /// </summary>
        SystemFailure,
        /// <summary>
        /// 软件错误
        /// </summary>
        SoftFailure,
        /// <summary>
        /// 接口错误
        /// </summary>
        WebFailure
    }
}
