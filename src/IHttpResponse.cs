using Tormera.Communications;

namespace Tormera.Communications
{
    /// <summary>
    /// I am a wrapper around HTTP responses so that we can create custom test responses.
    /// </summary>
    public interface IHttpResponse
    {
        /// <summary>
        /// Holds the raw response bytes; Response says whether to read the data from here or from
        /// Data.
        /// </summary>
        byte[] DataB { get; }
        string Data { get; }
        /// <summary>
        /// Indicates whether the raw data should be pulled out of the Data or DataB property (depending on the response).
        /// </summary>
        HttpProtocolResponse Response { get; }
    }
}
