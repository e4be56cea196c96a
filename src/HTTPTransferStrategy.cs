/*
 * Performs HTTP GET, POST and file upload through IPWorks components, trying digest authentication
 * first and basic after an authentication failure. GET and POST pass a delegate to
 * PerformHttpOperation, which owns the retry loop and maps IPWorks error codes to an
 * HttpProtocolResponse. Every handler it uses is wired through BindToHttpEvents for logging,
 * header capture and a connection limit. The _connectionCount and _transferHeaders fields are
 * shared by those event handlers. User and Password are read whenever a handler or uploader is
 * created.
 */
using System;
using System.Collections.Generic;
using nsoftware.IPWorks;
using log4net;
using Tormera.Common;
using Tormera.Protocol.Properties;

namespace Tormera.Communications
{
    internal class HttpTransferStrategy:IHttpTransfer
    {
        /// <summary>
        /// Runs one attempt on the given handler and returns the bytes received; the retry loop
        /// checks them for emptiness.
        /// </summary>
        private delegate byte[] PerformHttpProcess(Http http);
        /// <summary>
        /// Each attempt of an operation, GET or POST, resets _connectionCount.
        /// </summary>
        private ILog _logger = LogManager.GetLogger(typeof(HttpTransferStrategy));
        /// <summary>
        /// Attempts made by PerformHttpOperation for one GET or POST, counting any attempt that
        /// ends in a switch to basic authentication.
        /// </summary>
        private const int RetriesPerMessage = 3;
        /// <summary>
        /// Response headers of the current transfer, filled by OnHeader and emptied by
        /// OnEndTransfer; only Content-Type is read.
        /// </summary>
        private readonly Dictionary<string, string> _transferHeaders = new Dictionary<string, string>();
        private const int ConnectionMaximum = 3;
        private readonly IIpWorksFacade _facade;
        private int _connectionCount;

        public HttpTransferStrategy(IIpWorksFacade facade)
        {
            _facade = facade;
        }

        public IHttpResponse RetrieveUrlByHttp(string url, SimpleProgressProvider progressProvider = null, string progressMessage = null)
        {
            return PerformHttpOperation(url, (http)=>
            {
                _connectionCount = 0;
                _logger.DebugFormat("Performing GET on {0}", url);
                // The propagator subscribes itself to this handler's events, so progress reaches
                // the provider during Get without the variable being read again; the URL is the
                // message when none is given.
                var progressPropagator = new HttpTransferProgressPropagator(http, progressProvider, progressMessage ?? url);
                http.Get(url);
                _logger.DebugFormat("GET on {0} returned", url);
                // An empty array here sends the loop into another attempt.
                var retValue = http.TransferredDataB;
                _logger.Debug("Got byte data.");
                return retValue;
            });
        }

        public IHttpResponse PostToUrlByHttp(string url, string postData)
        {

            var posted = false;
            return PerformHttpOperation(url, (http) => 
            {
                _connectionCount = 0;
                // A POST that went through is not sent again when its reply is empty.
                if (posted) return new byte[0];
                _logger.DebugFormat("Performing POST with data {0}", postData);
                http.PostData = postData;
                http.Post(url);
                posted = true;
                var retValue = http.TransferredDataB;
                return retValue;
            });
        }
        

        private IHttpResponse PerformHttpOperation(string url, PerformHttpProcess operation)
        {
            HttpProtocolResponse responseCode = HttpProtocolResponse.NoError;
            byte[] responseData = new byte[0];
            // Every operation begins with digest authentication; the loop may replace this handler
            // with a basic one.
            var http = _facade.GetHttpHandler(HttpAuthSchemes.authDigest, User, Password);
            BindToHttpEvents(http);
            var retriesRemaining = RetriesPerMessage; 
            // Stops after three attempts or as soon as any bytes arrive, so an empty successful
            // GET body is retried as though it failed; a POST is not sent again.
            while(retriesRemaining > 0 && responseData.Length == 0)
            {
                // Decremented before the attempt, so the log and the check in the default branch
                // see the attempts left after this one: 2, 1, then 0 on the third.
                --retriesRemaining;
                try
                {
                    _logger.DebugFormat("About to access {0}. Retry count {1}", url, retriesRemaining);
                    responseData = operation(http);
                    _logger.DebugFormat("Received {0} bytes of data", responseData.GetLength(0));
                }
                catch (IPWorksHttpException ripe)
                {
                    _logger.Debug("Caught exception on http operation.", ripe);
                    _logger.DebugFormat("Attempt used User = {0} attempting to access {1} (attempt {2})", User, url, RetriesPerMessage - retriesRemaining);

                    try
                    {
                        // For -1 and 151 the HTTP status is parsed from the message; 301 ends the
                        // loop at once; 32000 and any other code leave the remaining attempts to
                        // run.
                        switch (ripe.Code)
                        {
                            case -1: //  Most likely timeout waiting for data
                            case 151:   //  Something bad happened
                                {
                                    HttpProtocolResponse errorFromServer = GetHttpProtocolError(ripe);
                                    switch (errorFromServer)
                                    {
                                        // A digest failure uses up an attempt, so with three
                                        // attempts a digest failure on the first try leaves two
                                        // tries with basic.
                                        case HttpProtocolResponse.AuthenticationFailure:
                                            if (http.AuthScheme == HttpAuthSchemes.authDigest)
                                            {
                                                _logger.Debug("Caught exception using digest authentication. Trying basic.");
                                                // The replacement handler is bound to the same
                                                // events, and it is used on the next retry.
                                                http = _facade.GetHttpHandler(HttpAuthSchemes.authBasic, User, Password);
                                                BindToHttpEvents(http);
                                            }
                                            else
                                            {
                                                
                                                _logger.Debug("Caught exception using basic authentication. Assuming incorrect username or password and aborting.");
                                                // Basic also failed, so further retries would only
                                                // repeat the same credentials; the failure is reported.
                                                responseCode = errorFromServer;
                                                retriesRemaining = 0;
                                            }
                                            break;
                                        case HttpProtocolResponse.Created:
                                        case HttpProtocolResponse.NotFound:
                                            _logger.Debug(ripe.Message);
                                            responseCode = errorFromServer;
                                            // These statuses, like any other below, end retrying and
                                            // are reported to the caller as the response code.
                                            retriesRemaining = 0;
                                            break;

                                        default:
                                            _logger.Debug(ripe.Message);
                                            responseCode = errorFromServer;
                                            retriesRemaining = 0;
                                            break;
                                    }
                                }
                                break;
                            case 301:   //  location header is empty
                                responseCode = HttpProtocolResponse.OtherError;
                                retriesRemaining = 0;
                                break;
                            case 32000: //  Known issue where connection gets closed on a connection
                                _logger.Debug("Connection closed unexpectedly. Retrying");
                                break;
                            default:
                                _logger.DebugFormat("Error code returned was {0}.", ripe.Code);
                                // Unknown codes are reported only once no attempts remain, so the
                                // code is set only when the loop is about to end.
                                if (retriesRemaining == 0)
                                {
                                    responseCode = HttpProtocolResponse.OtherError;
                                }
                                break;


                        }

                    }
                    catch (Exception ex)
                    {
                        // Reached when classifying the error throws, for example if creating the
                        // basic handler fails; the exception is logged and propagates.
                        _logger.Error("Caught exception accessing URL "+url, ex);
                        throw;
                    }
                }
                catch (Exception ex2)
                {
                    // Exceptions other than IPWorksHttpException are not retried; they are logged
                    // and propagate. The rethrow in the inner catch does not pass through here,
                    // because both clauses belong to the same try.
                    _logger.Error("Caught exception accessing URL " + url, ex2);
                    throw;
                }
            }

            _logger.DebugFormat("Returning {0} bytes of data.", responseData.Length);
            // A code other than NoError always comes with empty data, since bytes arriving end the
            // loop before any error can be recorded; three empty GETs without exceptions give
            // NoError with zero bytes.
            return new HttpResponse(responseCode, responseData);
        }

        private void BindToHttpEvents(Http http)
        {
            http.OnConnected += (s, e) =>
                                                {
                                                    _logger.Debug("OnConnected");
                                                    // The check reads the count before incrementing, so
                                                    // connections one to four pass (0 to 3 is not above
                                                    // 3) and the fifth within one attempt is
                                                    // interrupted.
                                                    if (_connectionCount++ > ConnectionMaximum)
                                                    {
                                                        http.Interrupt();
                                                    }
                                                };
            http.OnConnectionStatus += (s, e) => _logger.DebugFormat("OnConnectionStatus Event:{0} StatusCode:{1} Message:{2}", e.ConnectionEvent, e.StatusCode, e.Description);
            http.OnDisconnected +=
                (s, e) => _logger.DebugFormat("OnDisconnected StatusCode:{0} Description:{1}", e.StatusCode, e.Description);
            // Clearing at the end of each transfer keeps one response's Content-Type from choosing
            // the dump format of the next.
            http.OnEndTransfer += (s, e) => { _logger.Debug("OnEndTransfer"); _transferHeaders.Clear();};
            http.OnError += (s, e) => _logger.Debug("OnError");
            http.OnHeader += (s, e) =>
                                {
                                    _logger.DebugFormat("OnHeader Name:{0} Value:{1}", e.Field, e.Value);
                                    // Indexer assignment keeps the last value when a header name
                                    // repeats, where Add would throw.
                                    _transferHeaders[e.Field] = e.Value;
                                };
            http.OnRedirect += (s, e) => _logger.Debug("OnRedirect");
            http.OnSetCookie += (s, e) => _logger.Debug("OnSetCookie");
            http.OnStartTransfer += (s, e) => _logger.Debug("OnStartTransfer");
            http.OnStatus += (s, e) => _logger.DebugFormat("OnStatus Version:{0}, Status:{1}, Description:{2}", e.HTTPVersion, e.StatusCode, e.Description);
            http.OnTransfer += (s, e) =>
                {
                // The setting is read on each transfer event, not when the handlers are bound.
                if(Settings.Default.VerboseCommunicationsDump)
                {
                    // Bodies whose Content-Type starts with "text/" are logged as text; anything
                    // else, including a missing header, is logged as hex. For example, "text/html;
                    // charset=utf-8" logs text and "application/octet-stream" logs hex.
                    var content = _transferHeaders.GetValueOrDefault("Content-Type", String.Empty).StartsWith("text/", StringComparison.OrdinalIgnoreCase) ?  e.Text : e.TextB.ToHexString(0,int.MaxValue,80);
                    _logger.DebugFormat("OnTransfer Direction:{0} Byte Count:{1} Data:{2}", e.Direction, e.BytesTransferred, content);
                }
                
            };

        }

        /// <summary>
        /// Write-only from outside; a new value affects handlers and uploaders created afterwards,
        /// including the basic handler made during a running operation.
        /// </summary>
        public string User { private get; set; }
        public string Password { private get; set; }


        /// <summary>
        /// Uploads a local file to the indicated url using the remote file name provided.
        /// </summary>
        /// <param name="url">Location the file is to be uploaded to.</param>
        /// <param name="remoteName">The name given to the file on the server.</param>
        /// <param name="localFileName">The local path and file name of the file to be uploaded.</param>
        /// <returns>The HTTP response generated by the upload.</returns>
        public IHttpResponse UploadFile(string url, string remoteName, string localFileName)
        {
            // Each call makes a fresh Webupload, so the basic attempt carries no state from the
            // digest attempt.
            HttpProtocolResponse responseCode = UploadFileUsingAuthentication(localFileName, url, remoteName, WebuploadAuthSchemes.authDigest);

            if (responseCode == HttpProtocolResponse.AuthenticationFailure)
            {   //  Retry with basic because digest might not be supported
                // Only an authentication failure triggers the second attempt; any other code,
                // NoError included, is returned as is, and a basic failure comes back as
                // AuthenticationFailure.
                responseCode = UploadFileUsingAuthentication(localFileName, url, remoteName, WebuploadAuthSchemes.authBasic);
            }

            return new HttpResponse(responseCode);
        }

        private HttpProtocolResponse UploadFileUsingAuthentication(string localFileName, string url, string remoteName, WebuploadAuthSchemes authentication)
        {
            HttpProtocolResponse responseCode = HttpProtocolResponse.NoError;

            var webUpload = new Webupload() { AuthScheme = authentication, User = User, Password = Password };

            webUpload.AddFileVar(remoteName, localFileName);

            try
            {
                webUpload.UploadTo(url);
            }
            catch (IPWorksWebuploadException ipwe)
            {
                _logger.Debug("Caught exception on upload attempt.", ipwe);
                _logger.DebugFormat("Attempt used User = {0} attempting to access {1}", User, url);

                switch (ipwe.Code)
                {
                    // Code 160 maps straight to AuthenticationFailure without reading the message,
                    // which is what lets UploadFile retry with basic.
                    case 160:
                        responseCode = HttpProtocolResponse.AuthenticationFailure;
                        break;
                    default:
                        responseCode = GetHttpProtocolError(ipwe);
                        break;
                }

            }
            // NoError means UploadTo returned without a Webupload exception; other exceptions
            // propagate to the caller.
            return responseCode;
        }

        private HttpProtocolResponse GetHttpProtocolError(IPWorksException ipwe)
        {
            HttpProtocolResponse responseCode = HttpProtocolResponse.OtherError;
            try
            {
                // Three characters from index 21 of the message are taken as the status. A message
                // shorter than 24 characters makes Substring throw ArgumentOutOfRangeException,
                // which the ArgumentException handler catches, leaving OtherError.
                string errorMessage = ipwe.Message.Substring(21, 3);

                // Enum.Parse accepts a member name or a numeric string, so three digits such as
                // "404" parse to the value 404 whether or not a member is declared with it.
                responseCode = (HttpProtocolResponse)Enum.Parse(typeof(HttpProtocolResponse), errorMessage);
            }
            catch (ArgumentException ae)
            {
                _logger.Error("Unable to parse HTTP error number from message: [" + ipwe.Message + "]", ae);
            }
            return responseCode;
        }
    }
}
