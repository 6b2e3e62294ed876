/*
 * Declares a scalable, disposable book item that wraps one sprite and has location, visibility,
 * z-order and enable switches. Scale takes a scalar directly. ScaleTo takes a duration in
 * milliseconds and an EaseType, and returns WaitEvent objects.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IBookItem : IScalable, IDisposable
    {
        ISprite Item { get; }

        Point Location { get; set; }

        bool Visible { get; set; }

        /// <summary>
        /// Redeclared with new, which hides the IsInteractive member inherited through IScalable.
        /// </summary>
        new bool IsInteractive { get; }

        Point InitialElementLocation { get; }

        int ZIndex { get; set; }

        void Enable();

        void Disable();

        void Scale(double scalar);

        List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType);

        bool IsScaled { get; }
    }
}
