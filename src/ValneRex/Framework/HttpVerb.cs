/*
 * Lists HTTP verbs; GET, PUT and POST are aliases with the same values as Get, Put and Post.
 */
namespace ValneRex.Framework
{
    public enum HttpVerb
    {
        Get = 0,
        Put = 1,
        Post = 2,
        Delete = 3,
        GET = Get,
        PUT = Put,
        POST = Post
    }
}
