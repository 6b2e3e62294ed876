/*
 * Supplies the IMessageBox used to show timed messages.
 */
namespace Lanvania.Mercury
{
    public interface IMessageBoxFactory
    {
        IMessageBox GetMessageBox();
    }
}
