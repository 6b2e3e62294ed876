/*
 * Declares everything a sprite offers: placement in local and screen coordinates, size and look,
 * and a tree of parent and children. It also covers enabled and clickable state, press, scroll,
 * move, fade and dispose events, and animations that each return a WaitEvent. The parent is
 * read-only here, so the tree changes only through AddChild, RemoveChild and ChangeParentTo. Most
 * instant changes (Resize, Rotate, Opacity) have timed counterparts (ResizeTo,
 * RotateToAroundPoint, FadeTo) whose duration is a float.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Anything drawn on screen: its place, size and look, its parent and children, the press
    /// events, and the tweens, which return the wait event that finishes with them.
    /// </summary>
    public interface ISprite : IDisposable, IVisibleComponent, IDownloadable
    {
        double X { get; set; }

        double Y { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        /// <summary>
        /// Integer sizes, read-only, kept apart from the settable double Width and Height.
        /// </summary>
        int NaturalWidth { get; }

        int NaturalHeight { get; }

        bool ElementVisible { get; set; }

        double Opacity { get; set; }

        double Rotation { get; set; }

        Point RegPoint { get; set; }

        Rect ScreenRect { get; }

        Point ScreenLocation { get; }

        double ScreenX { get; }

        double ScreenY { get; }

        string MediaName { get; }

        ISprite ParentSprite { get; }

        IList<ISprite> Children { get; }

        /// <summary>
        /// Both the dictionary's contents and the reference itself can be changed, so a caller may
        /// swap in a whole new dictionary.
        /// </summary>
        Dictionary<string, object> Vars { get; set; }

        bool IsEnabled { get; }

        bool IsClickable { get; }

        bool IsDisposed { get; }

        bool PassthroughEvents { get; set; }

        bool IsFlippedHorizontally { get; }

        /// <summary>
        /// Whether the sprite jiggles while it is highlighted.
        /// </summary>
        bool IsJiggable { get; set; }

        IDragging Dragging { get; }

        ISpriteController SpriteController { get; }

        SpriteType SpriteType { get; }

        event EventHandler<PressEventArgs> Pressed;

        event EventHandler<PressEventArgs> PressBegan;

        event EventHandler<PressEventArgs> PressEnded;

        event EventHandler<PressEventArgs> PressMoved;

        event EventHandler<ScrollWheelEventArgs> ScrollWheelMoved;

        event EventHandler MoveCompleted;

        event EventHandler FadeCompleted;

        event EventHandler Disposed;

        void Enable();

        void Disable();

        bool HitTest(Point point);

        bool IsCollidingWith(ISprite sprite);

        bool IsCollidingWith(Rect rect);

        void AddChild(ISprite child);

        void RemoveChild(ISprite child);

        /// <summary>
        /// Called with no arguments, it passes a null parent and leaves reordering unforced.
        /// </summary>
        void ChangeParentTo(ISprite parentSprite = null, bool forceImmediateSpriteReorder = false);

        /// <summary>
        /// By default both axes are centred and keepLocation is false.
        /// </summary>
        void CenterRegPoint(bool xCentered = true, bool yCentered = true, bool keepLocation = false);

        /// <summary>
        /// Both Resize overloads resize the children unless resizeChildren is passed as false.
        /// </summary>
        void Resize(double width, double height, bool sizeKeepingAspectRatio = false, bool placeInCenter = false, bool resizeChildren = true);

        void Resize(double scaleFactor, bool resizeChildren = true);

        void SetColor(Color color);

        Color GetColor();

        /// <summary>
        /// By default the turn is relative and about the Z axis.
        /// </summary>
        void Rotate(double degrees, bool relative = true, Axis axis = Axis.Z);

        void FlipHorizontally();

        void SetLayer(int layer);

        void StopMovement();

        void StopFading();

        void StopAllTweens();

        /// <summary>
        /// Three of the press events can be raised from outside with a chosen sender; PressMoved
        /// and ScrollWheelMoved have no such method.
        /// </summary>
        void FirePressed(object sender, PressEventArgs e);

        void FirePressBegan(object sender, PressEventArgs e);

        void FirePressEnded(object sender, PressEventArgs e);

        /// <summary>
        /// The delay parameter is named differently across these methods (offsetInMs, easingTime,
        /// delayMs), and BounceTo has none. Only MoveTo, SlideTo, FadeIn and FadeOut give the
        /// duration a default, which is 1000.
        /// </summary>
        WaitEvent MoveTo(Point point, float duration = 1000, EaseType easeType = EaseType.Linear, int offsetInMs = 0);

        WaitEvent SlideTo(Point point, float duration = 1000, int easingTime = 0);

        WaitEvent ArcTo(Point point, Point midPoint, float duration, int delayMs = 0);

        WaitEvent BounceTo(Point point, float duration);

        WaitEvent AccelerateTo(Point point, float duration, int delayMs = 0);

        WaitEvent FadeIn(float duration = 1000, int delayMs = 0);

        WaitEvent FadeOut(float duration = 1000, int delayMs = 0);

        /// <summary>
        /// The duration comes first and the target opacity second, so the two floats are easy to
        /// swap by mistake.
        /// </summary>
        WaitEvent FadeTo(float milliseconds, float opacity, int delayMs = 0);

        /// <summary>
        /// Unlike Resize, this defaults resizeChildren to false; the scale overload names its flag
        /// resizeSprite instead.
        /// </summary>
        WaitEvent ResizeTo(double width, double height, float milliseconds, EaseType easeType = EaseType.Linear, int offsetInMs = 0, bool resizeChildren = false);

        WaitEvent ResizeTo(double scale, float milliseconds, EaseType easeType = EaseType.Linear, int offsetInMs = 0, bool resizeSprite = false);

        WaitEvent ResizeToAroundCenter(double width, double height, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0);

        /// <summary>
        /// The rotation is an int here, while Rotate takes double degrees.
        /// </summary>
        WaitEvent RotateToAroundPoint(int rotation, float milliseconds, Point point, EaseType easeType = EaseType.Linear, int delayMs = 0, Axis axis = Axis.Z);

        /// <summary>
        /// Draws a frame of the colour, thickness pixels wide, inside the edges of the rectangle,
        /// which is placed from the sprite's top left.
        /// </summary>
        void AddFrame(Rect rectangle, Color color, float thickness);
    }
}
