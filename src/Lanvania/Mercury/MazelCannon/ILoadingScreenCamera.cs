/*
 * Enables or disables the loading screen camera.
 */
namespace Lanvania.Mercury.MazelCannon
{
    public interface ILoadingScreenCamera
    {
        void Enable();
        void Disable();
    }
}
