namespace Privonex.Startup.Common.HttpRequest.Enum
{
    /// <summary>
    /// 请求方式
    /// </summary>
    public enum RequestMethod
    {
        /// <summary>
        /// GET
        /// </summary>
        GET,
        /// <summary>
        /// HEAD
        /// </summary>
        HEAD,
        /// <summary>
        /// POST
        /// </summary>
        POST,
        /// <summary>
        /// PUT
        /// </summary>
        PUT,
        /// <summary>
        /// DELETE
        /// </summary>
        DELETE,
        /// <summary>
        /// TRACE
        /// </summary>
        TRACE,
        /// <summary>
        /// OPTIONS
        /// </summary>
        OPTIONS
    }
}
