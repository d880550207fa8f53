using Privonex.Startup.Common.HttpRequest;
using Privonex.Startup.Log;

namespace Privonex.Startup.Common.HttpRequest
{
    public delegate void RequestHandler(RequestHandlerEvent e);
}
