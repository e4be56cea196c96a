using System.Text;

namespace Tormera.Communications
{
    /// <summary>
    /// Object containing the results of an HTTP operation.
    /// </summary>
    public class HttpResponse : IHttpResponse
    {
        private readonly HttpProtocolResponse _responseCode;
        private readonly byte[] _responseData;

        /// <summary>
        /// Constructor for an HTTP response.
        /// </summary>
        /// <param name="responseCode">The response code received from the HTTP server.</param>
        /// <param name="data">The byte data received from the HTTP server if the response was an OK.</param>
        public HttpResponse(HttpProtocolResponse responseCode, byte[] data = null)
        {
            _responseCode = responseCode;
            // Null data becomes an empty array so DataB and Data never return null.
            _responseData = data??new byte[0];
        }
        /// <summary>
        /// Raw data associated with the response.
        /// </summary>
        public byte[] DataB => _responseData;

        /// <summary>
        /// UTF-8 encoded text data associated with the response.
        /// </summary>
        public string Data => Encoding.UTF8.GetString(_responseData);

        /// <summary>
        /// HTTP operation response code.
        /// </summary>
        public HttpProtocolResponse Response => _responseCode;
    }
}
