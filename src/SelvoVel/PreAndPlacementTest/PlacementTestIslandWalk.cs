/*
 * Animates a walk across an island map from the previous location marker to the current one, as a
 * screen that records no results. Initialize creates the map, the footprint sprites, the footstep
 * sounds, both markers and the location video, then returns download waits for all of them. SetUp
 * places these assets, computes the walk geometry once and builds a lazy footprint enumerator.
 * Play starts the location video, and each step after that is triggered by the one before it: the
 * video's end fades in the starting marker, and that fade's completion starts a repeating timer.
 * Each timer tick shows the next footprint until the enumerator runs out, then the destination
 * marker fades in and its fade completion reports the screen as answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PlacementTestIslandWalk : TestQuestionPlayer
    {
        #region Private Members

        /// <summary>
        /// Records which footprint sprite was placed last, so that each timer tick moves the other
        /// foot and the feet take turns.
        /// </summary>
        private enum Foot
        {
            Right,
            Left
        }

        private IGraphic _rightFoot, _leftFoot;
        private IAudio _leftFootSound, _rightFootSound;
        private IGraphic _fromGraphic, _toGraphic;
        private IVideo _locationVideo;

        // Geometry
        private double _cosTheta;
        /// <summary>
        /// ItsMathmagical fills all of these geometry fields during SetUp, and NextFootPrint reads
        /// them while it yields points.
        /// </summary>
        private double _sinTheta;
        private double _rotation;
        private int _totalSteps;
        private Point _startPoint;
        private double _hypChunk;
        /// <summary>
        /// NextFootPrint advances this counter and ItsMathmagical resets it to 0.
        /// </summary>
        private int _stepNumber;

        private IActivityTimer _walkTimer;
        private Foot _currentFoot;
        /// <summary>
        /// The timer pulls one point from this enumerator per tick, so the geometry must already be
        /// computed when the enumerator is first advanced.
        /// </summary>
        private IEnumerator<Point> _footLocations;
        private IGraphic _islandMap;

        #endregion

        #region Constructor

        /// <summary>
        /// Result recording is turned off because the screen has no answer options and finishes on
        /// its own.
        /// </summary>
        public PlacementTestIslandWalk(QuestionPlayerDependencies dependencies)
            : base(dependencies, false)
        {
            ShouldRecordResults = false;
        }

        #endregion

        #region Public Methods

        public override WaitEvent[] Initialize()
        {
            var previousItems = base.Initialize();

            _islandMap = Factory.GraphicFactory.Create(MediaSet, "island_map");
            _leftFoot = Factory.GraphicFactory.Create(MediaSet, "left_foot_print");
            _leftFootSound = Factory.AudioFactory.Create(MediaSet, "footstep_left",
                ValneRex.Enum.AudioType.FootStep);
            _rightFoot = Factory.GraphicFactory.Create(MediaSet, "right_foot_print");
            _rightFootSound = Factory.AudioFactory.Create(MediaSet, "footstep_right",
                ValneRex.Enum.AudioType.FootStep);
            _fromGraphic = Factory.GraphicFactory.Create(MediaSet, LocationManager.PreviousLocationMapMarkerName);
            _toGraphic = Factory.GraphicFactory.Create(MediaSet, LocationManager.CurrentLocationMapMarkerName);
            _locationVideo = Factory.VideoFactory.Create(AudioManager, MediaSet, LocationManager.PreviousLocationVideoName);

            // The sprites go into QuestionDisposables and the video into Videos, while the two
            // footstep sounds are only awaited for download.
            QuestionDisposables.AddRange(new ISprite[] { _leftFoot, _rightFoot, _fromGraphic, _toGraphic, _islandMap });
            Videos.Add(_locationVideo);

            // The base type's waits come first, followed by one download wait for each asset
            // created here.
            return
                previousItems.Concat(
                        new[]
                        {
                            new DownloadWaitEvent(_leftFoot),
                            new DownloadWaitEvent(_leftFootSound),
                            new DownloadWaitEvent(_rightFoot),
                            new DownloadWaitEvent(_rightFootSound),
                            new DownloadWaitEvent(_fromGraphic),
                            new DownloadWaitEvent(_toGraphic),
                            new DownloadWaitEvent(_locationVideo),
                            new DownloadWaitEvent(_islandMap)
                        })
                    .ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            // There is no check button, because the screen ends when the destination marker's fade
            // finishes.
            CheckButton.Visible = false;

            _islandMap.Location = new Point(0, 0);
            _islandMap.ZIndex = 2;

            _locationVideo.Location = new Point(0, 0);
            // The video is layered above the map (3 over 2) and hides it until the video finishes.
            _locationVideo.ZIndex = 3;

            _fromGraphic.Location = LocationManager.PreviousLocationMapMarkerPoint;
            _fromGraphic.ZIndex = 2;
            // Both markers start fully transparent and are faded in one after the other.
            _fromGraphic.Opacity = 0;

            _toGraphic.Location = LocationManager.CurrentLocationMapMarkerPoint;
            _toGraphic.ZIndex = 2;
            _toGraphic.Opacity = 0;

            // The option list is left empty because there is nothing to choose.
            Options = new List<ISprite>();

            // The geometry must be computed before the feet are rotated by _rotation and before
            // the enumerator is created.
            ItsMathmagical();
            // Starting on Left means the first timer tick places the right foot.
            _currentFoot = Foot.Left;
            _leftFoot.ZIndex = 2;
            _leftFoot.Rotate(_rotation, true);
            _leftFoot.Width = 15;
            _leftFoot.Height = 22;

            _rightFoot.ZIndex = 2;
            _rightFoot.Rotate(_rotation, true);
            _rightFoot.Width = 15;
            _rightFoot.Height = 22;

            // No point is computed at this stage, because each MoveNext call runs one pass of the
            // iterator.
            _footLocations = NextFootPrint().GetEnumerator();

            // This repeating timer has an interval of 500 and starts only once the starting marker
            // has faded in.
            _walkTimer = Factory.ActivityTimerFactory.Create(500, WalkTimerElapsed, repeats: true);
            _locationVideo.Finished += OnLocationVideoOnFinished;
            _toGraphic.FadeCompleted += OnToGraphicOnFadeCompleted;
            _fromGraphic.FadeCompleted += OnFromGraphicOnFadeCompleted;
        }

        private void OnFromGraphicOnFadeCompleted(object s, EventArgs e)
        {
            _walkTimer.Start();
        }

        private void OnToGraphicOnFadeCompleted(object s, EventArgs e)
        {
            // Game over! Move to next location
            FireAnswered(this, new EventArgs());
        }

        private void OnLocationVideoOnFinished(object s, EventArgs e)
        {
            // The starting marker fades in as the video is hidden, and the completion of this fade
            // starts the walk.
            _fromGraphic.FadeIn(1000);
            _locationVideo.Visible = false;
        }

        // Sets foot print to next iterated location
        private void WalkTimerElapsed(object sender, ActivityTimerEventArgs args)
        {
            // On each tick, the foot placed on the previous tick fades out and the other foot
            // appears at the next point.
            if (_footLocations.MoveNext())
            {
                if (_currentFoot == Foot.Left)
                {
                    _leftFoot.FadeOut(250);
                    _rightFoot.Location = _footLocations.Current;
                    // Opacity is set back to 1 because this sprite may have faded out on an
                    // earlier tick.
                    _rightFoot.Opacity = 1;
                    _currentFoot = Foot.Right;
                    AudioManager.Play(_rightFootSound);
                }
                else
                {
                    _rightFoot.FadeOut(250);
                    _leftFoot.Location = _footLocations.Current;
                    _leftFoot.Opacity = 1;
                    _currentFoot = Foot.Left;
                    AudioManager.Play(_leftFootSound);
                }
            }
            else
            {
                // Reveal new map marker
                _walkTimer.Stop();
                _toGraphic.FadeIn(1000);
            }
        }

        public override void Play()
        {
            base.Play();
            // This call starts the chain: video, start marker fade, walk, destination marker fade,
            // answered.
            _locationVideo.Play();
        }

        public override void Dispose()
        {
            // The timer is created only in SetUp, so it can be null here.
            if (_walkTimer != null)
            {
                _walkTimer.Dispose();
            }
            _locationVideo.Finished -= OnLocationVideoOnFinished;
            _toGraphic.FadeCompleted -= OnToGraphicOnFadeCompleted;
            _fromGraphic.FadeCompleted -= OnFromGraphicOnFadeCompleted;
            base.Dispose();
        }

        #endregion

        #region My Min Fin

        /// <summary>
        /// Works out the walk from the previous marker to the current one. For example, markers at
        /// (100,100) and (400,500) give x2=300, y2=400, alpha=1, theta≈0.927 rad, hyp=500,
        /// _cosTheta=0.6, _sinTheta=0.8, _rotation≈143.13 degrees, _totalSteps=16 and
        /// _hypChunk=31.25.
        /// </summary>
        private void ItsMathmagical()
        {
            var step = 30;

            _stepNumber = 0;

            var x2 = LocationManager.CurrentLocationMapMarkerPoint.X - LocationManager.PreviousLocationMapMarkerPoint.X;
            var y2 = LocationManager.CurrentLocationMapMarkerPoint.Y - LocationManager.PreviousLocationMapMarkerPoint.Y;

            // Atan only returns angles between -90 and 90 degrees, so alpha reverses the direction
            // for leftward walks. Going from (400,500) to (100,100) again gives theta≈0.927, but
            // the direction components become -0.6 and -0.8.
            var alpha = Math.Abs(x2)/x2; // either -1 or 1

            // y = mx + b
            var m = y2/x2; // slope

            // theta = arctan(m)
            var theta = Math.Atan(m);

            // c = sqrt(a^2 + b^2), for a right triangle
            var hyp = Math.Sqrt(Math.Pow(x2, 2) + Math.Pow(y2, 2));

            // sine and cosine are used for increase/decreasing x,y (respectively)
            _cosTheta = alpha*Math.Cos(theta); // adjacent / hypotenuse
            _sinTheta = alpha*Math.Sin(theta); // opposite / hypotenuse

            // Theta is converted to degrees and shifted by 90 toward the direction of travel, so
            // the leftward example gives ≈-36.87 degrees.
            _rotation = (theta*180/Math.PI) + (90*alpha); // degrees
            // The cast applies to hyp before the division, so this is integer division. Any
            // distance below 30 gives 0 steps and no footprints, and the timer's first tick then
            // reveals the destination at once.
            _totalSteps = (int) hyp/step;
            _startPoint =
                LocationManager.PreviousLocationMapMarkerPoint.Add(new Point(61.5, 61.5));
            _hypChunk = hyp/_totalSteps;
        }

        /// <summary>
        /// Yields _totalSteps points along the line. Because _stepNumber is incremented before it
        /// is used, the multiplier runs from 2 up to _totalSteps+1. In the example above, the first
        /// print is 62.5 along the line, at offset (37.5, 50) from _startPoint.
        /// </summary>
        private IEnumerable<Point> NextFootPrint()
        {
            while (_stepNumber < _totalSteps)
            {
                _stepNumber++;

                yield return
                    _startPoint.Add(new Point(_hypChunk*(_stepNumber + 1)*_cosTheta,
                        _hypChunk*(_stepNumber + 1)*_sinTheta));
            }
        }

        #endregion
    }
}
