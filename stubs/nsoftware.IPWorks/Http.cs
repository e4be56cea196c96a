// Replacement for nsoftware IP*Works' Http, Webupload and their exceptions (commercial, not
// served): real HTTP through System.Net, with the members and events that CommStreams calls.
// Any reply but 200 OK is an error: it throws with Code 151 and the message
// "HTTP protocol error. <status> <reason>"; Webupload throws Code 160 for 401.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Tormera.Common;

namespace nsoftware.IPWorks
{
    public enum HttpAuthSchemes { authBasic, authDigest }

    public enum WebuploadAuthSchemes { authBasic, authDigest }

    public class IPWorksException : Exception
    {
        public IPWorksException(int code, string message, Exception innerException = null) : base(message, innerException)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    public class IPWorksHttpException : IPWorksException
    {
        public IPWorksHttpException(int code, string message, Exception innerException = null) : base(code, message, innerException)
        {
        }
    }

    public class IPWorksWebuploadException : IPWorksException
    {
        public IPWorksWebuploadException(int code, string message, Exception innerException = null) : base(code, message, innerException)
        {
        }
    }

    public class HttpStatusEventArgs : EventArgs
    {
        public string HTTPVersion { get; internal set; }
        public int StatusCode { get; internal set; }
        public string Description { get; internal set; }
    }

    public class HttpConnectionStatusEventArgs : EventArgs
    {
        public string ConnectionEvent { get; internal set; }
        public int StatusCode { get; internal set; }
        public string Description { get; internal set; }
    }

    public class HttpDisconnectedEventArgs : EventArgs
    {
        public int StatusCode { get; internal set; }
        public string Description { get; internal set; }
    }

    public class HttpHeaderEventArgs : EventArgs
    {
        public string Field { get; internal set; }
        public string Value { get; internal set; }
    }

    public class HttpTransferEventArgs : EventArgs
    {
        /// <summary>1: from the server.</summary>
        public int Direction { get; internal set; }
        public long BytesTransferred { get; internal set; }
        public int PercentDone { get; internal set; }
        public string Text { get; internal set; }
        public byte[] TextB { get; internal set; }
    }

    public class Http
    {
        private HttpWebRequest _request;
        private volatile bool _interrupted;

        public HttpAuthSchemes AuthScheme { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string PostData { get; set; }
        public byte[] TransferredDataB { get; private set; }

        public event EventHandler OnConnected;
        public event EventHandler<HttpConnectionStatusEventArgs> OnConnectionStatus;
        public event EventHandler<HttpStatusEventArgs> OnStatus;
        public event EventHandler<HttpHeaderEventArgs> OnHeader;
        public event EventHandler OnStartTransfer;
        public event EventHandler<HttpTransferEventArgs> OnTransfer;
        public event EventHandler OnEndTransfer;
        public event EventHandler<HttpDisconnectedEventArgs> OnDisconnected;
        public event EventHandler OnRedirect;
        public event EventHandler OnSetCookie;
        public event EventHandler OnError;

        public void Get(string url)
        {
            Send(url, "GET", null);
        }

        public void Post(string url)
        {
            Send(url, "POST", Encoding.UTF8.GetBytes(PostData ?? string.Empty));
        }

        /// <summary>
        /// Aborts the transfer under way, which then fails.
        /// </summary>
        public void Interrupt()
        {
            _interrupted = true;
            var request = _request;
            if (request != null) request.Abort();
        }

        private void Send(string url, string method, byte[] body)
        {
            TransferredDataB = new byte[0];
            _interrupted = false;
            _request = Exchange.CreateRequest(url, method, AuthScheme == HttpAuthSchemes.authBasic, User, Password);
            try
            {
                if (body != null)
                {
                    _request.ContentType = "application/x-www-form-urlencoded";
                    Exchange.WriteBody(_request, body);
                }
                using (var response = Exchange.GetResponse(_request))
                {
                    Receive(response);
                }
            }
            catch (WebException e)
            {
                // This is raised with no arguments, while IP*Works' Error event carries an error
                // code and a description.
                OnError.Raise(this, EventArgs.Empty);
                throw Exchange.Failure(e, (code, message) => new IPWorksHttpException(code, message, e));
            }
        }

        private void Receive(HttpWebResponse response)
        {
            var status = (int)response.StatusCode;
            OnConnected.Raise(this, EventArgs.Empty);
            OnConnectionStatus.Raise(this, new HttpConnectionStatusEventArgs { ConnectionEvent = "Connected", StatusCode = status, Description = response.StatusDescription });
            OnStatus.Raise(this, new HttpStatusEventArgs { HTTPVersion = response.ProtocolVersion.ToString(), StatusCode = status, Description = response.StatusDescription });
            // This is raised with no arguments, after HttpWebRequest has already followed the
            // redirect. IP*Works' Redirect event gives the new location and lets the handler
            // refuse it.
            if (response.ResponseUri != _request.RequestUri) OnRedirect.Raise(this, EventArgs.Empty);
            foreach (var field in response.Headers.AllKeys)
            {
                OnHeader.Raise(this, new HttpHeaderEventArgs { Field = field, Value = response.Headers[field] });
                // No cookie name or value is passed, unlike IP*Works' SetCookie event.
                if (field.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) OnSetCookie.Raise(this, EventArgs.Empty);
            }

            OnStartTransfer.Raise(this, EventArgs.Empty);
            var body = new MemoryStream();
            var buffer = new byte[8192];
            using (var stream = response.GetResponseStream())
            {
                int read;
                while (!_interrupted && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    body.Write(buffer, 0, read);
                    var chunk = new byte[read];
                    Array.Copy(buffer, chunk, read);
                    OnTransfer.Raise(this, new HttpTransferEventArgs
                    {
                        Direction = 1,
                        BytesTransferred = body.Length,
                        PercentDone = response.ContentLength > 0 ? (int)(100 * body.Length / response.ContentLength) : 0,
                        Text = Encoding.UTF8.GetString(chunk),
                        TextB = chunk
                    });
                }
            }
            if (_interrupted) throw new WebException("The transfer was interrupted.", WebExceptionStatus.RequestCanceled);
            OnEndTransfer.Raise(this, EventArgs.Empty);
            OnDisconnected.Raise(this, new HttpDisconnectedEventArgs { StatusCode = status, Description = response.StatusDescription });

            TransferredDataB = body.ToArray();
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new IPWorksHttpException(151, Exchange.ProtocolError(response));
            }
        }
    }

    /// <summary>
    /// Uploads files as a multipart/form-data POST.
    /// </summary>
    public class Webupload
    {
        private readonly List<KeyValuePair<string, string>> _files = new List<KeyValuePair<string, string>>();

        public WebuploadAuthSchemes AuthScheme { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        public void AddFileVar(string fieldName, string localFile)
        {
            _files.Add(new KeyValuePair<string, string>(fieldName, localFile));
        }

        public void UploadTo(string url)
        {
            var boundary = "----" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            foreach (var file in _files)
            {
                var head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Key + "\"; filename=\"" +
                           Path.GetFileName(file.Value) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                Write(body, Encoding.UTF8.GetBytes(head));
                Write(body, File.ReadAllBytes(file.Value));
                Write(body, Encoding.UTF8.GetBytes("\r\n"));
            }
            Write(body, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));

            var request = Exchange.CreateRequest(url, "POST", AuthScheme == WebuploadAuthSchemes.authBasic, User, Password);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            try
            {
                Exchange.WriteBody(request, body.ToArray());
                using (var response = Exchange.GetResponse(request))
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new IPWorksWebuploadException(160, "Authorization failed. " + Exchange.ProtocolError(response));
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new IPWorksWebuploadException(151, Exchange.ProtocolError(response));
                }
            }
            catch (WebException e)
            {
                throw Exchange.Failure(e, (code, message) => new IPWorksWebuploadException(code, message, e));
            }
        }

        private static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// What Http and Webupload share: the request with its credentials, the reply whatever its
    /// status, and the error codes.
    /// </summary>
    internal static class Exchange
    {
        /// <summary>
        /// The credentials are offered under the one scheme only.
        /// </summary>
        public static HttpWebRequest CreateRequest(string url, string method, bool basic, string user, string password)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (!string.IsNullOrEmpty(user))
            {
                var credentials = new CredentialCache();
                // The credentials go into a CredentialCache, so HttpWebRequest sends them only
                // after the server answers 401. IP*Works sends Basic credentials with the first
                // request.
                credentials.Add(request.RequestUri, basic ? "Basic" : "Digest", new NetworkCredential(user, password));
                request.Credentials = credentials;
            }
            return request;
        }

        public static void WriteBody(HttpWebRequest request, byte[] body)
        {
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
        }

        public static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        public static string ProtocolError(HttpWebResponse response)
        {
            return "HTTP protocol error. " + (int)response.StatusCode + " " + response.StatusDescription;
        }

        /// <summary>
        /// A failure without a reply: -1 for a timeout, 32000 for a connection the server closed,
        /// else the WebExceptionStatus number.
        /// </summary>
        public static IPWorksException Failure(WebException e, Func<int, string, IPWorksException> create)
        {
            switch (e.Status)
            {
                case WebExceptionStatus.Timeout:
                    return create(-1, e.Message);
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.ReceiveFailure:
                    return create(32000, e.Message);
                default:
                    return create((int)e.Status, e.Message);
            }
        }
    }
}
