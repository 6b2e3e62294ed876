// Stand-in for Unity 5's UnityEngine.NetworkPlayer: a peer of Unity's old networking; the stand-in's is the local machine.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string ipAddress
        {
            get { return "127.0.0.1"; }
        }
    }
}
