/*
 * Launches a moving clickable object from a fixed spot, optionally playing an animation first. If
 * an animation name is given, the constructor creates the animation from the media set and starts
 * its download. The animation's Completed handler then shows the object and starts it moving.
 * Without an animation, Launch shows and starts the object directly. Update raises Downloaded
 * once, on the first frame that has a subscriber and a finished download. Dispose stops and
 * disposes the current object and the animation.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class LaunchPad : ComponentBase, IDownloadable, ILaunchPad
    {
        private IMovingClickableObject _movingClickableObject;
        private readonly LaunchPadData _launchPadData;
        private readonly IAnimation _animation;
        /// <summary>
        /// Ensures Downloaded is raised at most once.
        /// </summary>
        private bool _downloadSignaled;
        private bool _disposing;
        /// <summary>
        /// Holds the location only while no animation exists; otherwise the animation's Location is
        /// used.
        /// </summary>
        private Point _launchPadLocation;

        public LaunchPad(GameObjectBase gameObjectBase, IAnimationFactory animationFactory, IMediaSet mediaSet, float velocity, LaunchPadData launchPadData, IMovingClickableObject currentObject = null) : base(gameObjectBase)
        {
            
            // _animation is still null here, so this value goes into _launchPadLocation, and the
            // animation later gets the same point directly.
            LaunchPadLocation = launchPadData.Location;
            ObjectStartLocation = launchPadData.ObjectToLaunchStartLocation;
            ObjectEndLocation = launchPadData.ObjectToLaunchEndLocation;
            Velocity = velocity;
            _movingClickableObject = currentObject;
            _launchPadData = launchPadData;

            var loc = launchPadData.Location;
            if (!String.IsNullOrEmpty(launchPadData.AnimationName))
            {
                _animation = animationFactory.Create(mediaSet, launchPadData.AnimationName);
                _animation.Download();
                _animation.Location = loc;
                // Only Launch plays the animation. The object becomes visible and starts moving
                // only when it completes, and the animation is rewound to its first frame then.
                _animation.Completed += (sender, args) =>
                {
                    _animation.Seek(0, true);
                    _movingClickableObject.Visible = true;
                    _movingClickableObject.StartMoving(Velocity, ObjectStartLocation, ObjectEndLocation);
                };
            }
        }

        public event EventHandler<EventArgs> Downloaded;

        public float Velocity { get; set; }

        public Point LaunchPadLocation
        {
            get
            {
                // With an animation, the pad's location is the animation's location, so moving one
                // moves the other.
                return _animation != null ? _animation.Location : _launchPadLocation;
            }
            set
            {
                if (_animation != null)
                {
                    _animation.Location = value;
                }
                else
                {
                    _launchPadLocation = value;
                }
            }
        }

        public Point ObjectStartLocation { get; set; }
        public Point ObjectEndLocation { get; set; }

        public void Launch()
        {
            // An animation that has not finished downloading is skipped, and the object starts at
            // once.
            if (_animation != null && _animation.IsDownloaded)
            {
                _animation.Seek(0, true);
                _animation.Play();
            }
            else
            {
                _movingClickableObject.Visible = true;
                _movingClickableObject.StartMoving(Velocity, ObjectStartLocation, ObjectEndLocation);
            }
        }

        public void SetObjectToLaunch(IMovingClickableObject movingClickableObject)
        {
            // The object is hidden and placed at the start point; Launch or the animation's
            // completion shows it.
            movingClickableObject.Visible = false;
            movingClickableObject.Location = ObjectStartLocation;
            
            _movingClickableObject = movingClickableObject;
        }

        public override void Dispose()
        {
            // Set first so Update stops raising Downloaded during and after disposal.
            _disposing = true;
            if (_movingClickableObject != null)
            {
                if (_movingClickableObject.IsMoving)
                {
                    _movingClickableObject.StopMoving();
                }
                _movingClickableObject.Dispose();
            }
            _animation.SafeDispose();
            base.Dispose();
        }

        /// <summary>
        /// Unlike Launch(), this overload neither plays the animation nor sets Visible, so the
        /// object moves with its current visibility.
        /// </summary>
        public void Launch(IMovingClickableObject movingClickableObject)
        {
            _movingClickableObject = movingClickableObject;
            _movingClickableObject.StartMoving(Velocity, ObjectStartLocation, ObjectEndLocation);
        }

        protected override void Update()
        {
            if (_disposing)
            {
                return;
            }

            // Waiting for a subscriber means a handler added later still gets the signal once the
            // download is done.
            if (Downloaded != null && IsDownloaded && !_downloadSignaled)
            {
                _downloadSignaled = true;
                Downloaded.RaiseEvent(this, EventArgs.Empty);
            }
        }

        public bool IsDownloaded
        {
            get
            {
                if (_animation != null)
                {
                    return _animation.IsDownloaded;
                }
                // With no animation, there is nothing to download, so the pad counts as downloaded
                // at once.
                return true;
            }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader { get; private set; }
    }
}
