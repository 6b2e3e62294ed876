/*
 * A pauseable box that shows timed messages and toggles tutorial mode.
 */
namespace Lanvania.Mercury
{
    public interface IMessageBox : IPauseable
    {
        void ShowMessage(string message, float fillTime, float displayTime);
        void ShowTutorial(bool toggle);
    }
}
