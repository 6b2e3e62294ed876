// Stand-in for Unity 5's UnityEngine.Shader: a named shader; none is supported, as there is no graphics device.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public bool isSupported
        {
            get { return false; }
        }
    }
}
