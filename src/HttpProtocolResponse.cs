/*
 * Result codes for HTTP operations, where zero means no error and the other values are taken from
 * HTTP status numbers.
 */
namespace Tormera.Communications
{
    public enum HttpProtocolResponse
    {
        NoError = 0,
        Created = 201,
        AuthenticationFailure = 401,
        NotFound = 404,
        OtherError = 405
    }
}
