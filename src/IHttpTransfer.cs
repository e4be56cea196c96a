using Tormera.Common;

namespace Tormera.Communications
{
    /// <summary>
    /// I am the interface for the HTTP transfer component so that we can substitute an alternate for testing.
    /// </summary>
    public interface IHttpTransfer
    {
        /// <summary>
        /// The progress provider and message are optional and default to null.
        /// </summary>
        IHttpResponse RetrieveUrlByHttp(string url, SimpleProgressProvider progressProvider = null, string progressMessage = null);
        /// <summary>
        /// Credentials are write-only, so they have to be set before a transfer that needs them.
        /// </summary>
        string User { set; }
        string Password { set; }
        IHttpResponse UploadFile(string url, string remoteName, string localFileName);
        IHttpResponse PostToUrlByHttp(string url, string postData);
    }
}
