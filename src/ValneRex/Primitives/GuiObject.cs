/*
 * Holds event data for a web request (URL and error text) and an abstract base for GUI elements.
 */
using System;

namespace ValneRex.Primitives
{
    public class WebClientArgs : EventArgs
    {
        public string Url { get; set; }
        public string Error { get; set; }

        /// <summary>
        /// Equal when both URL and error match; two nulls count as matching.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as WebClientArgs;
            if (other != null)
            {
                return string.Equals(Url, other.Url)
                    && string.Equals(Error, other.Error);
            }

            return false;
        }
    }

    public abstract class GuiObject
    {
        public string Name = null;
        public virtual Common.Rect Rect { get; set; }
        /// <summary>
        /// Only subclasses can set this.
        /// </summary>
        public GuiObjectType GuiObjectType { get; protected set; }
        public bool Enabled = true;
    }
}
