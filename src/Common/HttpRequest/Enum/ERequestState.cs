/*
 * Stages of a transfer, reported to a RequestHandler through RequestHandlerEvent.State.
 */
using System;

namespace Privonex.Startup.Common.HttpRequest.Enum
{
    enum ERequestState
    {
        Ready,
        Failure,
        Success,
        Active,
        Cancel
    }
}
