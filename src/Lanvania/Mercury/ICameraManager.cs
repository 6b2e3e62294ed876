
/*
 * Exposes the current MazelCoasterCameraState as a read-only value.
 */
namespace Lanvania.Mercury
{
	public interface ICameraManager
	{
		MazelCoasterCameraState CameraState { get; }
	}
}
