using nsoftware.IPWorks;

namespace Tormera.Communications
{
    /// <summary>
    /// Handles various tasks provided by IP Works that we may need to
    /// replace during unit testing.  One of the few places that should
    /// have a direct dependency on IP Works stuff.
    /// </summary>
    internal interface IIpWorksFacade
    {
        /// <summary>
        /// Builds an IP*Works Http object with the given auth scheme and credentials, which lets
        /// tests swap in a substitute.
        /// </summary>
        Http GetHttpHandler(HttpAuthSchemes authorization, string user, string password);
    }
}
