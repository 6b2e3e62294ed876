/*
 * Implements IDateTime by reading the machine clock on every get, giving local time for Now and
 * UTC for UtcNow.
 */
using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// The machine's clock.
    /// </summary>
    public class SystemDateTime : IDateTime
    {
        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }
    }
}
