using nsoftware.IPWorks;

namespace Tormera.Communications
{
    /// <summary>
    /// Builds the IP*Works Http handlers that HttpTransferStrategy uses.
    /// </summary>
    internal class IpWorksFacade : IIpWorksFacade
    {
        public Http GetHttpHandler(HttpAuthSchemes authorization, string user, string password)
        {
            return new Http { AuthScheme = authorization, User = user, Password = password };
        }
    }
}
