using System;

namespace ValneRex.Enum
{
    [Flags]
    public enum MediaElementCreationFlags : int
    {
        /// <summary>
        /// A flag set, so its values combine with a bitwise OR.
        /// </summary>
        None            = 0, // Nothing specific.

        Embedded        = 1 << 0, // Look for the media element in the resource dir of the assembly hosting the loader.

        /// <summary>
        /// Value 2, which can be combined with Embedded to give 3.
        /// </summary>
        ReadableTexture = 1 << 1, // Should the content of the resulting texture be readable via this systems texture calls?  
        CreateCulture = 1 << 2,
        RequestBundle = 1 << 3,
        TexturePixelReadAccess = 1 << 4
    }
}
