// Stand-in for Facebook SDK (namespace Facebook): HttpMethod of a Graph API call.
namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
