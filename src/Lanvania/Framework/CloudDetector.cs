/*
 * Decides whether cloud services are used, answering yes exactly when the site code provider
 * reports a valid site code.
 */
namespace Lanvania.Framework
{
    public class CloudDetector : ICloudDetector
    {
        private readonly ICloudSiteCodeProvider _cloudSiteCodeProvider;

        public CloudDetector(ICloudSiteCodeProvider cloudSiteCodeProvider) {
            _cloudSiteCodeProvider = cloudSiteCodeProvider;
        }

        public bool UseCloud
        {
            get { return _cloudSiteCodeProvider.HasValidSiteCode; }
        }
    }
}
