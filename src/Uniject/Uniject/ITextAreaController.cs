using System;
using QuaviTix;

namespace Uniject
{
    /// <summary>
    /// A GUI text box the user types several lines into.
    /// </summary>
    public interface ITextAreaController : IDisposable
    {
        /// <summary>
        /// Where the box is drawn, in stage coordinates.
        /// </summary>
        Rect Area { get; set; }

        string Text { get; set; }

        int Capacity { get; set; }

        int FontSize { get; set; }

        FontFamily FontFamily { get; set; }

        QuaviTix.Color TextColor { get; set; }

        bool Visible { get; set; }

        bool Enabled { get; set; }

        event EventHandler TextChanged;
    }
}
