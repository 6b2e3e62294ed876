/*
 * Reports, as one read-only flag, whether the cloud should be used.
 */
namespace Lanvania.Framework
{
    public interface ICloudDetector
    {
        bool UseCloud { get; }
    }
}
