/*
 * Envelope that carries a result payload or an error back to the caller.
 */
namespace ValneRex.WireEntities
{
    public class ResponseWrapper
    {
        public object Data { get; set; }
        public Error Error { get; set; }
    }
}
