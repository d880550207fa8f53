/*
 * Types shared by the HTTP helper and its callers. RequestParament describes a request and carries
 * the IsCancle flag, and RequestHandler receives a RequestHandlerEvent for each transfer stage.
 * RequestResult holds the outcome. The State property on both the event and the result is
 * internal, so only code in this assembly can read it.
 */
using Privonex.Startup.Common.HttpRequest;
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Log;

namespace Privonex.Startup.Common.HttpRequest
{
    public delegate void RequestHandler(RequestHandlerEvent e);

    /// <summary>
    /// 请求参数
    /// </summary>
    public class RequestParament
    {
        public RequestParament(string aUrl, RequestMethod aMethod)
        {
            Url = aUrl;
            Method = aMethod;
        }

        public string Url { get; set; }

        public RequestMethod Method { get; set; }

        /// <summary>
        /// 是否取消
        /// </summary>
        public bool IsCancle { get; set; }
    }

    /// <summary>
    /// 请求进度事件
    /// </summary>
    public class RequestHandlerEvent
    {
        internal ERequestState State { get; set; }

        /// <summary>
        /// 当前数据块
        /// </summary>
        public byte[] CurData { get; set; }

        /// <summary>
        /// 数据块中的字节数
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// BDownload treats ReadedBytes as the count received so far and TotalBytes as the expected
        /// size, and compares the two to pace its progress reports.
        /// </summary>
        public long ReadedBytes { get; set; }

        public long TotalBytes { get; set; }
    }

    /// <summary>
    /// 请求结果
    /// </summary>
    public class RequestResult
    {
        internal EWebStatus State { get; set; }

        /// <summary>
        /// 文本请求的响应内容
        /// </summary>
        public string Content { get; set; }
    }
}
