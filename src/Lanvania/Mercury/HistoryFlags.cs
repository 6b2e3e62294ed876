/*
 * Three ways to handle history: save it, clear it or ignore it.
 */
namespace Lanvania.Mercury
{
    public enum HistoryFlags
    {
        Save,
        Clear,
        Ignore
    }
}
