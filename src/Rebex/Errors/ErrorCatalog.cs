/*
 * Supplies the HTTP protocol descriptor, building a new ProtocolData from fixed identifying values
 * on each call.
 */
using Rebex.Net;

namespace Rebex.Errors
{
    internal static class ErrorCatalog
    {
        #region Protocol + error codes

        public static ProtocolData GetHttp()
        {
            return new ProtocolData(ProtocolID.Http, "Http", 7579, "2020 R4", ".NET 4.0-4.8", ProtocolKind.Http);
        }

        #endregion
    }
}
