/*
 * Fetches and processes a settings bundle, returning a QuaviTix task.
 */
using QuaviTix.Tasks;

namespace ValneRex.Framework
{
    public interface ISettingsProcessor
    {
        Task GetAndProcessSettingsBundle();
    }
}
