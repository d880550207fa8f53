/*
 * Wraps HttpWebRequest. Both public methods go through Send, which opens the response and hands it
 * to a reader callback that fills the shared RequestResult. Send starts the result at Success, and
 * only its WebException path overwrites it, so a reader may set Content or a cancel state. The
 * file reader streams the body in 8 KB chunks and reports them through one reused
 * RequestHandlerEvent.
 */
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Log;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Privonex.Startup.Common.HttpRequest
{
    /// <summary>
    /// HTTP 请求
    /// </summary>
    public static class HttpRequestBase
    {
        #region 下载文件
        /// <summary>
        /// 以数据块读取响应，通过 aHandler 报告进度
        /// </summary>
        public static RequestResult HttpWebRequestFile(RequestParament aParament, RequestHandler aHandler)
        {
            return Send(aParament, (aResponse, aResult) =>
            {
                using (Stream _Stream = aResponse.GetResponseStream())
                {
                    // TotalBytes is Content-Length, which is -1 when the server sends none. The
                    // 8192-byte CurData buffer is refilled on every read, so a handler must copy
                    // the bytes before returning.
                    RequestHandlerEvent _Evt = new RequestHandlerEvent { State = ERequestState.Ready, CurData = new byte[8192], TotalBytes = aResponse.ContentLength };
                    aHandler?.Invoke(_Evt);
                    _Evt.State = ERequestState.Active;
                    // Offset holds the count of the last read, so the valid bytes are
                    // CurData[0..Offset). Cancellation is checked before each read and stops at a
                    // chunk boundary; for example, a 20000-byte body takes several reads of at
                    // most 8192 bytes, ending with ReadedBytes at 20000.
                    while (!aParament.IsCancle && (_Evt.Offset = _Stream.Read(_Evt.CurData, 0, _Evt.CurData.Length)) > 0)
                    {
                        _Evt.ReadedBytes += _Evt.Offset;
                        aHandler?.Invoke(_Evt);
                    }
                    // The flag is read once, so the final event state and the result state agree.
                    bool _Cancel = aParament.IsCancle;
                    _Evt.State = _Cancel ? ERequestState.Cancel : ERequestState.Success;
                    aHandler?.Invoke(_Evt);
                    aResult.State = _Cancel ? EWebStatus.RequestCanceled : EWebStatus.Success;
                }
            });
        }
        #endregion

        #region 文本请求
        /// <summary>
        /// 读取响应文本
        /// </summary>
        public static RequestResult HttpWebRequestString(RequestParament aParament)
        {
            return Send(aParament, (aResponse, aResult) =>
            {
                using (StreamReader _Reader = new StreamReader(aResponse.GetResponseStream(), Encoding.UTF8))
                {
                    aResult.Content = _Reader.ReadToEnd();
                }
            });
        }
        #endregion

        private static RequestResult Send(RequestParament aParament, Action<HttpWebResponse, RequestResult> aRead)
        {
            RequestResult _Res = new RequestResult { State = EWebStatus.Success };
            try
            {
                HttpWebRequest _Request = (HttpWebRequest)WebRequest.Create(aParament.Url);
                // The enum name becomes the verb, for example GET.
                _Request.Method = aParament.Method.ToString();
                using (HttpWebResponse _Response = (HttpWebResponse)_Request.GetResponse())
                {
                    aRead(_Response, _Res);
                }
            }
            catch (WebException ex)
            {
                // Only WebException is caught. A non-success status makes GetResponse throw one
                // with Status ProtocolError, while other exceptions, including those from the
                // reader, reach the caller.
                MyLog.Log("HttpRequest " + aParament.Url, ex);
                //WebExceptionStatus 按名称对应到 EWebStatus
                _Res.State = System.Enum.TryParse(ex.Status.ToString(), out EWebStatus _Status) ? _Status : EWebStatus.UnknownError;
            }
            return _Res;
        }
    }
}
