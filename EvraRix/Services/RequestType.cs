/*
 * RequestAsync sends GET or POST from this, and POST also encodes a body.
 */
namespace EvraRix.Services
{
    public enum RequestType
    {
        GET,
        POST
    }
}
