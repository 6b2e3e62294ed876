/*
 * Declares a multi-line text entry box: its location, size, visibility and stacking order, its
 * Text beside a StartText and a Capacity, and its font, four colour settings and border thickness.
 * It also has Enable and Disable, and Dispose through IDisposable.
 */
using System;
using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A box of several lines the user types text into.
    /// </summary>
    public interface ITextArea : IDisposable
    {
        Point Location { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        bool Visible { get; set; }

        int ZIndex { get; set; }

        string Text { get; set; }

        string StartText { get; set; }

        int Capacity { get; set; }

        double FontSize { get; set; }

        FontFamily FontFamily { get; set; }

        Color ActiveTextColor { get; set; }

        Color InactiveTextColor { get; set; }

        Color BackgroundColor { get; set; }

        Color BorderColor { get; set; }

        int BorderThickness { get; set; }

        void Enable();

        void Disable();
    }
}
