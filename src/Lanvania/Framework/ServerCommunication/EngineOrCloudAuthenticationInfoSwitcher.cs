/*
 * Forwards authentication queries to the cloud or the engine implementation. It asks the cloud
 * detector on every property read, so a change in UseCloud applies at once without rebuilding this
 * object.
 */
namespace Lanvania.Framework.ServerCommunication
{
    internal class EngineOrCloudAuthenticationInfoSwitcher : IAuthenticationInfo
    {
        private readonly ICloudDetector _cloudDetector;

        private readonly IAuthenticationInfo _engine;
        private readonly IAuthenticationInfo _cloud;

        public EngineOrCloudAuthenticationInfoSwitcher(ICloudDetector cloudDetector,  IAuthenticationInfo engine, IAuthenticationInfo cloud)
        {
            _cloudDetector = cloudDetector;
            _engine = engine;
            _cloud = cloud;
        }

        public bool IsStudentLoggedIn
        {
            get { return _cloudDetector.UseCloud ? _cloud.IsStudentLoggedIn : _engine.IsStudentLoggedIn; }
        }

        public string LoggedInUser
        {
            get { return _cloudDetector.UseCloud ? _cloud.LoggedInUser : _engine.LoggedInUser; }
        }
    }
}
