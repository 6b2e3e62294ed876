/*
 * Supplies, as tasks, an int hash of supported activities and a JSON string of client-supported
 * activities.
 */
using QuaviTix.Tasks;

namespace Lanvania.Framework.ServerCommunication
{
    public interface ISupportedActivitiesProvider
    {
        Task<int> SupportedActivitiesHash { get; }
        Task<string> ClientActivitiesSupportedJson { get; }
    }
}
