/*
 * Declares a disposable, downloadable box that needs layout. It has press events, hit testing, and
 * highlighted, gray and default looks. IsGray, IsHighlighted and IsDefault report the current
 * look, and IsVisible reports the HideBox or ShowBox state. Width, Height and both locations are
 * read-only.
 */
using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IResizableBox : IDisposable, IDownloadable, ILayoutRequired
    {
        void Enable();

        event EventHandler<PressEventArgs> PressBegan;

        event EventHandler<PressEventArgs> PressEnded;

        event EventHandler<PressEventArgs> Pressed;

        bool HitTest(Point p);

        void Highlight();

        void Unhighlight();

        void Gray();

        void Ungray();

        void HideBox();

        void ShowBox();

        bool IsGray();

        bool IsHighlighted();

        bool IsDefault();

        bool IsVisible();

        double Width { get; }

        double Height { get; }

        /// <summary>
        /// Returns a bool for twenty-six media names in a fixed order. Each look lists its corners
        /// and edges from top-left going clockwise: nine for the normal look including middleFill,
        /// eight for the highlight look with no fill, and nine for the gray look including
        /// middleFillGray.
        /// </summary>
        bool CompareMediaNames(string topLeftCornerLine, string topLine, string topRightCornerLine,
            string rightLine, string bottomRightCornerLine, string bottomLine, string bottomLeftCornerLine,
            string leftLine, string middleFill, string topLeftCornerHi, string topHi, string topRightCornerHi,
            string rightHi, string bottomRightCornerHi, string bottomHi, string bottomLeftCornerHi,
            string leftHi, string topLeftCornerGray, string topGray, string topRightCornerGray, string rightGray,
            string bottomRightCornerGray, string bottomGray, string bottomLeftCornerGray, string leftGray,
            string middleFillGray);

        /// <summary>
        /// Declared alongside Pressed; both carry PressEventArgs.
        /// </summary>
        event EventHandler<PressEventArgs> BoxPressed;

        IGraphic BaseRectGraphic { get; }

        ISprite Child { get; set; }

        Point Location { get; }
        Point ScreenLocation { get; }
    }
}
