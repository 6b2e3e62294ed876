/*
 * Generates a printout for an activity and prints it.
 */
using ValneRex.WireEntities;

namespace ValneRex.Manager
{
    public interface IPrintManager
    {
        void GenerateAndPrint(IActivity activity);
    }
}
