/*
 * Callback shape that receives a response body, an HTTP-style status code and error text.
 */
namespace DeltaDNA
{
    public delegate void EngageResponse(string response, int statusCode, string error);
}
