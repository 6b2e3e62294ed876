// Stand-in for Unity 5's UnityEngine.Texture: an image's size and sampling settings; nothing is sent to a graphics device.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }

        /// <summary>
        /// There is no graphics device: 0.
        /// </summary>
        public int GetNativeTextureID()
        {
            return 0;
        }
    }
}
