/*
 * Lists network fetch kinds and receives start, retry, success and failure notices for fetches,
 * each tied to a string key; only the start notice carries request details.
 */
namespace ValneRex.Framework
{
    public enum NetworkFetchType
    {
        Media,
        API,
        GetWww,
        Standard
    }

    public interface INetworkEvents
    {
        void StartedFetching(string key, RequestInfo info);

        void Retrying(string key);

        void Success(string key);

        void Failure(string key);
    }
}
