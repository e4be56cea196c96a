/*
 * Forwards an IPWorks HTTP transfer's percent done to a progress provider on a scale of 100,
 * starting at zero, and holds updates back while the last status seen was not 200.
 */
using nsoftware.IPWorks;
using Tormera.Common;

namespace Tormera.Communications
{
    /// <summary>
    /// Utility to propagate progress updates from a transfer to a simple progress provider.
    /// </summary>
    internal class HttpTransferProgressPropagator
    {
        private readonly SimpleProgressProvider _progressProvider;
        private readonly Http _http;
        private readonly string _message;
        private bool _propagateUpdates = true;

        public HttpTransferProgressPropagator(Http http, SimpleProgressProvider progressProvider, string message)
        {
            // With a null provider the constructor returns before hooking any events, so the
            // handlers never run with unset fields.
            if (progressProvider == null) return;
            _progressProvider = progressProvider;
            _http = http;
            _message = string.IsNullOrEmpty(message) ? "Transferring File" : message;

            _progressProvider.RaiseProgressUpdate(_message, 100, 0);
            _http.OnStatus += UpdateTransferStatus;
            _http.OnTransfer += PropagateProgress;
        }

        private void UpdateTransferStatus(object sender, HttpStatusEventArgs e)
        {
            // A later 200 status turns forwarding back on.
            _propagateUpdates = (e.StatusCode == 200);  //  200 OK;
        }

        private void PropagateProgress(object sender, HttpTransferEventArgs e)
        {
            if(_propagateUpdates)
                _progressProvider.RaiseProgressUpdate(_message, 100, e.PercentDone);
        }
    }
}
