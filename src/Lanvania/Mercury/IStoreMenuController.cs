/*
 * Opens or closes the store by toggling its state.
 */
namespace Lanvania.Mercury
{
    public interface IStoreMenuController
    {
        void ToggleStoreOpen();
    }
}
