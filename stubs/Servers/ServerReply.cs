// Part of the stand-in for the program's servers: an answer to a call, and the line that tells of the call.
namespace Servers
{
    internal class ServerReply
    {
        public ServerReply(int status, string contentType, string content, string call)
        {
            Status = status;
            ContentType = contentType;
            Content = content;
            Call = call;
        }

        public int Status { get; private set; }

        public string ContentType { get; private set; }

        public string Content { get; private set; }

        public string Call { get; private set; }

        public static ServerReply Json(int status, string content, string call)
        {
            return new ServerReply(status, "application/json", content, call);
        }
    }
}
