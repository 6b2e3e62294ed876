using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Stored monkey look: a pattern name and a color.
    /// </summary>
    public interface IMonkeyData
    {
        event EventHandler<SuccessArgs> Downloaded;
        string PatternName { get; set; }
        /// <summary>
        /// Uses the QuaviTix color type.
        /// </summary>
        Common.Color LanvaniaColor { get; set; }

        void Debug();
        void Clear();
    }
}
