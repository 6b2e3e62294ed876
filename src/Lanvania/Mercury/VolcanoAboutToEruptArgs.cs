using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Sent just before the volcano erupts; it carries no data.
    /// </summary>
    public class VolcanoAboutToEruptArgs : EventArgs
    {
    }
}
