/*
 * Declares a progress display with Initialize, per-index SetStatus, show and hide, and centering
 * on a given int.
 */
namespace ValneRex.Components
{
    public interface IProgressComponent
    {
        void Initialize();
        void SetStatus(ProgressStatus itemStatus, int index);
        void Show();
        void Hide();
        void CenterOnOrientation(int centerAt);
    }
}
