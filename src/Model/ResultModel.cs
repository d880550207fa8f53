using Privonex.Startup.MyEnum;

namespace Privonex.Startup.Model
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// 结果状态
        /// </summary>
        public EResultStatus Status { get; set; }

        /// <summary>
        /// 结果内容
        /// </summary>
        public object Body { get; set; }
    }
}
