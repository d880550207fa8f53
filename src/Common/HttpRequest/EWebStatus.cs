/*
 * Outcome codes for a web request, held in RequestResult.State. Every member except UnKnownCookies
 * matches a name in System.Net.WebExceptionStatus. BDownload proceeds to unpacking only on
 * Success.
 */
namespace Privonex.Startup.Common.HttpRequest
{
    enum EWebStatus
    {
        Success,
        NameResolutionFailure,
        ConnectFailure,
        ReceiveFailure,
        SendFailure,
        PipelineFailure,
        RequestCanceled,
        ProtocolError,
        ConnectionClosed,
        TrustFailure,
        SecureChannelFailure,
        ServerProtocolViolation,
        KeepAliveFailure,
        Pending,
        Timeout,
        ProxyNameResolutionFailure,
        UnknownError,
        MessageLengthLimitExceeded,
        CacheEntryNotFound,
        RequestProhibitedByCachePolicy,
        RequestProhibitedByProxy,
        UnKnownCookies
    }
}
