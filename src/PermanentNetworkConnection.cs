/*
 * Models a network link that needs no setup. Opening and closing only report success, whatever the
 * connection data. The IHttpTransfer members, credentials included, forward each call to one
 * HttpTransferStrategy per instance, and nothing in that forwarding looks at ConnectionState.
 */
using Tormera.Common;

namespace Tormera.Communications
{
    /// <summary>
    /// A network connection that is always there: open and close succeed at once. HTTP calls go
    /// to its own HttpTransferStrategy.
    /// </summary>
    public class PermanentNetworkConnection : ChannelBase, IHttpTransfer
    {
        /// <summary>
        /// Each connection builds its own strategy on a new IpWorksFacade, so User and Password set
        /// here reach only this instance's requests.
        /// </summary>
        private readonly HttpTransferStrategy _http = new HttpTransferStrategy(new IpWorksFacade());
        private IChannelSettings _settings = new NullChannelSettings();

        public override IChannelSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public override bool RefreshSettings()
        {
            return true;
        }

        protected override bool InternalOpen(string connectionData)
        {
            return true;
        }

        protected override bool InternalClose()
        {
            return true;
        }

        #region IHttpTransfer Members
        public IHttpResponse RetrieveUrlByHttp(string url, SimpleProgressProvider progressProvider = null, string progressMessage = null)
            => _http.RetrieveUrlByHttp(url, progressProvider, progressMessage);

        /// <summary>
        /// User and Password are write-only and are passed straight on to the strategy.
        /// </summary>
        public string User { set { _http.User = value; } }

        public string Password { set { _http.Password = value; } }

        public IHttpResponse UploadFile(string url, string remoteName, string localFileName) => _http.UploadFile(url, remoteName, localFileName);

        public IHttpResponse PostToUrlByHttp(string url, string postData) => _http.PostToUrlByHttp(url, postData);
        #endregion IHttpTransfer Members
    }
}
