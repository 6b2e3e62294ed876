/*
 * Supplies a cloud site code, whether it is valid, and an environment prefix.
 */
namespace Lanvania.Framework
{
    public interface ICloudSiteCodeProvider
    {
        bool HasValidSiteCode { get; }
        string SiteCode { get; }
        string EnvironmentPrefix { get; }
    }
}
