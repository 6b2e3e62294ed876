using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps a Unity font, loaded from Resources or taken from a text mesh. Fonts are shared
    /// assets, so Dispose only lets go of the font.
    /// </summary>
    public class UnityFont : IFont, IDisposable
    {
        private Font _font;

        public UnityFont(string path)
            : this(Resources.Load(path) as Font)
        {
        }

        public UnityFont(Font font)
        {
            _font = font;
        }

        public Font InternalUnityObject
        {
            get { return _font; }
        }

        public void Dispose()
        {
            _font = null;
        }
    }
}
