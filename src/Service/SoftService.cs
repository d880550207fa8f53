/*
 * Asks the update server for the latest package of one update tag. Transport failures become
 * WebFailure, and any exception, including malformed JSON, becomes SystemFailure instead of being
 * thrown.
 */
using Privonex.Startup.Common;
using Privonex.Startup.Common.HttpRequest;
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using Privonex.Startup.MyEnum;
using System;

namespace Privonex.Startup.Service
{
    /// <summary>
    /// 软件更新服务
    /// </summary>
    public class SoftService
    {
        #region 查询更新配置
        /// <summary>
        /// 查询更新配置
        /// </summary>
        /// <param name="aUpdateTag">更新标识</param>
        public ResultModel GetConfig(string aUpdateTag)
        {
            try
            {
                string _Url = $"{StartupConfig.ServerUrl.TrimEnd('/')}/{EServiceType.soft}/{EMethodType.config}?updateTag={Uri.EscapeDataString(aUpdateTag)}";
                RequestResult _Res = HttpRequestBase.HttpWebRequestString(new RequestParament(_Url, RequestMethod.GET));
                if (_Res.State != EWebStatus.Success)
                {
                    return new ResultModel { Status = EResultStatus.WebFailure };
                }
                // Body is typed object, so Newtonsoft leaves it as a JSON token that callers
                // convert again.
                return MyJson.Deserialize<ResultModel>(_Res.Content);
            }
            catch (Exception ex)
            {
                MyLog.Log("GetConfig", ex);
                return new ResultModel { Status = EResultStatus.SystemFailure };
            }
        }
        #endregion
    }
}
