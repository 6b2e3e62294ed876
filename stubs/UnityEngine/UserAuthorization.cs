// Stand-in for Unity 5's UnityEngine.UserAuthorization: what Application asks the user to allow.
namespace UnityEngine
{
    public enum UserAuthorization
    {
        WebCam,
        Microphone
    }
}
