using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.MyWordBookReview
{
    /// <summary>
    /// A bubble sprite holding a picture icon, which falls from above the scene to below it and
    /// then shrinks toward the learner when it is pressed.
    /// </summary>
    public class FallingObject
    {
        /// <summary>
        /// Start and end Y for the fall. Both lie outside the visible area, so the bubble enters
        /// from above and leaves below.
        /// </summary>
        private const int InitialY = -100;
        private const int FinalY = 700;

        /// <summary>
        ///     Needed to randomly position the object created.
        /// </summary>
        private readonly IRandomFactory _randomFactory;

        /// <summary>
        ///     Sprite in the container that is clicked by the user.
        /// </summary>
        public IGraphic Icon { get; private set; }

        /// <summary>
        ///     A container for a sprite that is clicked by the user.
        /// </summary>
        public IGraphic Bubble { get; private set; }

        /// <summary>
        ///     Media id for the sprite in the container.
        /// </summary>
        public string MediaName
        {
            get { return Icon.MediaName; }
        }

        /// <summary>
        ///     True if the sprite is the correct answer.
        /// </summary>
        public bool Correct { get; set; }

        /// <summary>
        ///     The point value the container will give to the learner if it is clicked.
        /// </summary>
        public int PointValue { get; set; }

        /// <summary>
        ///     Original height of the container.
        /// </summary>
        public double OrigHeight { get; set; }

        /// <summary>
        ///     Original width of the container.
        /// </summary>
        public double OrigWidth { get; set; }

        /// <summary>
        ///     The scene that is currently active.
        /// </summary>
        public Scene Scene { get; set; }

        /// <summary>
        ///     Mid point of the container.
        /// </summary>
        public Point CenterPoint
        {
            get { return Bubble.ScreenRect.Center; }
        }

        /// <summary>
        ///     Whether the container is clickable or not.
        /// </summary>
        public bool IsClickable
        {
            get { return Bubble.IsClickable; }
        }


        /// <summary>
        ///     Handler bound from the Sprite.
        /// </summary>
        public event EventHandler<PressEventArgs> Pressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        private EventHandler<PressEventArgs> _pressed;


        /// <summary>
        ///     Raised when the falling animation completes.
        /// </summary>

        public event EventHandler DropCompleted
        {
            add { _dropCompleted += value; }
            remove { _dropCompleted -= value; }
        }

        private EventHandler _dropCompleted;


        /// <summary>
        ///     Raised when the shrink animation completes.
        /// </summary>

        public event EventHandler ShrinkCompleted
        {
            add { _shrinkCompleted += value; }
            remove { _shrinkCompleted -= value; }
        }

        private EventHandler _shrinkCompleted;


        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="fallingImage"></param>
        /// <param name="bubble"></param>
        /// <param name="scene"></param>
        /// <param name="randomFactory"></param>
        public FallingObject(IGraphic fallingImage, IGraphic bubble, Scene scene, IRandomFactory randomFactory)
        {
            _randomFactory = randomFactory;
            Scene = scene;

            Bubble = bubble;

            // Captured before any animation, so that ResetContainerSize can undo the 25x25 shrink
            // that Shrink applies.
            OrigHeight = Bubble.Height;
            OrigWidth = Bubble.Width;

            Bubble.Visible = true;

            Icon = fallingImage;
            // The icon becomes a child of the bubble, so it moves with the bubble and is hidden
            // with it. PassthroughEvents lets a press on the icon reach the bubble's Pressed
            // handler.
            Icon.ChangeParentTo(Bubble);
            Icon.Visible = true;
            Icon.PassthroughEvents = true;

            // Presses are forwarded with this object as sender, so handlers can read Correct and
            // PointValue. If no handler is subscribed, _pressed is null and the call relies on
            // RaiseEvent to handle that.
            Bubble.Pressed += (s, e) => _pressed.RaiseEvent(this, e);

            // This must run after Scene and Icon are set, because the divisor depends on both.
            ResizeIconToFitBubble();
        }

        /// <summary>
        ///     Resets the container to its original size.
        /// </summary>
        public void ResetContainerSize()
        {
            Bubble.Resize(OrigWidth, OrigHeight);
        }


        /// <summary>
        ///     Resizes the sprite in the container to fit it.
        /// </summary>
        private void ResizeIconToFitBubble()
        {
            // Each scene uses different divisors, and "chin", "elbow" and "arms" get their own.
            // For example, a 200 px bubble in Coconut gives an "arms" icon of 200/1.35 ≈ 148 px
            // and other icons 200/1.5 ≈ 133 px. Only the default case also centres the icon.
            switch (Scene)
            {
                case Scene.Volcano:
                    if (Icon.MediaName == "chin" || Icon.MediaName == "elbow")
                        Icon.Resize(Bubble.Width/3.2, Bubble.Height/3.2);
                    else if (Icon.MediaName == "arms")
                        Icon.Resize(Bubble.Width/2.1, Bubble.Height/2.1);
                    else
                        Icon.Resize(Bubble.Width/2.5, Bubble.Height/2.5);
                    break;
                case Scene.Coconut:
                    if (Icon.MediaName == "chin" || Icon.MediaName == "elbow")
                        Icon.Resize(Bubble.Width/1.8, Bubble.Height/1.8);
                    else if (Icon.MediaName == "arms")
                        Icon.Resize(Bubble.Width/1.35, Bubble.Height/1.35);
                    else
                        Icon.Resize(Bubble.Width/1.5, Bubble.Height/1.5);
                    break;
                case Scene.Waterfall:
                    if (Icon.MediaName == "chin" || Icon.MediaName == "elbow")
                        Icon.Resize(Bubble.Width/1.5, Bubble.Height/1.5);
                    else if (Icon.MediaName == "arms")
                        Icon.Resize(Bubble.Width/1.15, Bubble.Height/1.15);
                    else
                        Icon.Resize(Bubble.Width/1.25, Bubble.Height/1.25);
                    break;
                default:
                    Icon.Resize(Bubble.Width/2, Bubble.Height/2);
                    Icon.Location = Bubble.GetMidPoint();
                    break;
            }
        }


        /// <summary>
        ///     Starts the falling animation for the object.
        /// </summary>
        /// <param name="fallingObjects"></param>
        /// <param name="scene"></param>
        /// <param name="tutorial"></param>
        public void Drop(List<FallingObject> fallingObjects, Scene scene, bool tutorial = false)
        {
            Bubble.ZIndex = 1;
            Icon.ZIndex = 1;

            // Drop resets the icon to the bubble's origin. RegPoint then offsets it by half the
            // leftover space, so it sits centred in the bubble's natural size.
            Icon.Location = new Point(0, 0);

            Icon.RegPoint =
                new Point(-((Bubble.NaturalWidth - Icon.Width)/2),
                    -((Bubble.NaturalHeight - Icon.Height)/2));

            // The X range is narrower in Volcano: 0 to 499 there, 0 to 549 elsewhere.
            var xPos = _randomFactory.Next(scene == Scene.Volcano ? 500 : 550);

            // The list is expected to already contain this object as its last item, so index Count
            // - 2 is the bubble dropped before it. The loop redraws X until it is at least 75 px
            // away from that bubble. If the range leaves no such value, the loop never ends.
            if (fallingObjects.Count >= 2)
            {
                while (Math.Abs(xPos - fallingObjects[fallingObjects.Count - 2].Bubble.Location.X) < 75)
                {
                    xPos = _randomFactory.Next(scene == Scene.Volcano ? 500 : 550);
                }
            }
            Bubble.Location = new Point(xPos, InitialY);
            // This handler is detached in the completion handler and in Shrink, so a bubble
            // pressed in mid-fall never raises DropCompleted.
            Bubble.MoveCompleted += Object_CoconutVolcano_MoveToCompleted;
            // The fall always takes 7500 ms over 800 px, starting at -100 and ending at 700,
            // whatever the bubble's size.
            Bubble.MoveTo(new Point(Bubble.X, FinalY), 7500);
        }


        /// <summary>
        ///     Raises the DropCompleted event when the movement completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected void Object_CoconutVolcano_MoveToCompleted(object sender, EventArgs eventArgs)
        {
            Bubble.MoveCompleted -= Object_CoconutVolcano_MoveToCompleted;

            _dropCompleted.RaiseEvent(this, new EventArgs());
        }


        /// <summary>
        ///     Movement and resize animation that moves the container to the learner and shrinks it.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="milliseconds"></param>
        public void Shrink(Point point, int milliseconds)
        {
            // The icon is hidden instead of being shrunk with the bubble. The bubble's children
            // are still resized through resizeChildren.
            Icon.Visible = false;

            // Shrink reuses MoveCompleted, so the drop handler is removed first. Otherwise this
            // move's completion would also report the drop as finished.
            Bubble.MoveCompleted -= Object_CoconutVolcano_MoveToCompleted;

            Bubble.MoveCompleted += Shrink_MoveToCompleted;

            Bubble.ResizeTo(25, 25, milliseconds, easeType: EaseType.ExponentialFastStartSlowStop, resizeChildren: true);
            Bubble.MoveTo(point, (float) milliseconds);
        }


        /// <summary>
        ///     Raises the ShrinkCompleted event once the animation has completed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected void Shrink_MoveToCompleted(object sender, EventArgs eventArgs)
        {
            // Shrink_MoveToCompleted is unsubscribed here, so a later move of a reused bubble
            // does not raise ShrinkCompleted again.
            Bubble.MoveCompleted -= Shrink_MoveToCompleted;
            _shrinkCompleted.RaiseEvent(this, new EventArgs());
            Disable();
        }


        /// <summary>
        ///     Disposed both the icon and the container.
        /// </summary>
        public void Dispose()
        {
            Icon.Dispose();
            Bubble.Dispose();
        }


        /// <summary>
        ///     Disposes the sprite.
        /// </summary>
        public void DisposeSprite()
        {
            Icon.Dispose();
        }


        /// <summary>
        ///     Disposes the container.
        /// </summary>
        public void DisposeContainer()
        {
            Bubble.Dispose();
        }


        /// <summary>
        ///     Disables the icon and the container.
        /// </summary>
        public void Disable()
        {
            Icon.Disable();
            Bubble.Disable();
        }


        /// <summary>
        ///     Makes the container (Bubble) and all of its children invisible.
        /// </summary>
        public void Invisible()
        {
            // Children are copied before reparenting because ChangeParentTo(null) modifies
            // Bubble.Children, and that would break the loop over it. Detached children stay
            // hidden but are not disposed.
            var children = new List<ISprite>(Bubble.Children.Count);
            foreach (var child in Bubble.Children)
            {
                child.Visible = false;
                children.Add(child);
            }

            foreach (var child in children)
            {
                child.ChangeParentTo(null);
            }

            Bubble.Visible = false;
        }


        /// <summary>
        ///     Makes only the container (Bubble) invisible.
        /// </summary>
        public void SetContainerInvisible()
        {
            Bubble.Visible = false;
        }


        /// <summary>
        ///     Enables the container.
        /// </summary>
        public void Enable()
        {
            Bubble.Enable();
        }
    } // End FallingObject Class
} // End SelvoVel.MyWordBookReview Namespace
