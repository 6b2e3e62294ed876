// Stand-in for Unity 5's UnityEngine.TextAsset: the contents of a text or binary file from Resources.
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        /// <summary>
        /// The contents read as text (UTF-8 unless a byte order mark says otherwise).
        /// </summary>
        public string text
        {
            get { return new StreamReader(new MemoryStream(_bytes)).ReadToEnd(); }
        }
    }
}
