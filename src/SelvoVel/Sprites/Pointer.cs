/*
 * Moves an on-screen pointer graphic along stored path sequences through an IPointerController.
 * SetPathSequence clones the given paths, shifts them by the parent's location and groups them
 * into sequences in _pathSequence. The Play methods then load one sequence at a time into the
 * controller and start it through PausableExtensions. CurrentIndex records the sequence last
 * played and _nextIndexToPlay the one PlayNextSequence will play. Sequences must be set before
 * playing, because an index past the list end starts nothing. The start, stop, pause and resume
 * callbacks forward to the controller.
 */
using ValneRex.Sprites;
using System.Collections.Generic;
using QuaviTix;
using SelvoVel.Media;
using ValneRex.Manager;
using ValneRex.Media;
using System;
using Uniject.ActivityFramework;
using ValneRex.Framework;
using ValneRex.Event;
using System.Linq;

namespace SelvoVel.Sprites
{
    public class Pointer : Graphic, IPointer
    {
        private readonly IPointerController _pointerController;
        /// <summary>
        /// Each entry is one sequence of paths that is played as a unit. Its points are stored
        /// already offset by the parent's location as it was when SetPathSequence ran.
        /// </summary>
        protected readonly List<PathInfo[]> _pathSequence;
        /// <summary>
        /// Index that PlayNextSequence will play. It is CurrentIndex + 1 after a successful play,
        /// and 0 after construction or ResetToFirstSequence.
        /// </summary>
        private int _nextIndexToPlay;

        public Pointer(
            IMediaSet mediaSet,
            string mediaName,
            IPointerController pointerController,
            ISprite parentSprite,
            ILayoutManager layoutManager,
            BlinkManager blinkManager,
            FlashManager flashManager,
            MediaElementLoaderFactory mediaElementLoaderFactory,
            TweenFactory tweenFactory,
            StateManager stateManager)
            : base(mediaSet, mediaName, pointerController, false, parentSprite, layoutManager,
                blinkManager, flashManager,
                mediaElementLoaderFactory, tweenFactory, stateManager)
        {
            _pointerController = pointerController;
            _pathSequence = new List<PathInfo[]>();
        }

        public bool AllSequencesPlayed
        {
            // True once the last sequence has been played in order. It is also true when no
            // sequences have been set, because both values are then 0.
            get { return _nextIndexToPlay == _pathSequence.Count; }
        }

        public int CurrentIndex { get; private set; }

        public bool IsNextPathConnected
        {
            get
            {
                // Also covers the case where the current sequence was the last one, so the next
                // index is never read past the end.
                if (_nextIndexToPlay >= _pathSequence.Count)
                {
                    return false;
                }

                // The sequences count as connected when the current one ends exactly where the
                // next one starts, compared with Point equality.
                return _pathSequence[CurrentIndex].Last().EndPoint ==
                    _pathSequence[_nextIndexToPlay].First().StartPoint;
            }
        }

        public PathInfo[] LastPathRan
        {
            get { return GetOriginalPath(CurrentIndex); }
        }

        /// <summary>
        /// Returns clones, so callers can't change the stored paths. The parent's current location
        /// is subtracted back out, so if the parent moved after SetPathSequence, the result differs
        /// from the points first passed in.
        /// </summary>
        private PathInfo[] GetOriginalPath(int index)
        {
            var newPathSequence = new List<PathInfo>();

            foreach (var pathInfo in _pathSequence[index])
            {
                newPathSequence.Add(pathInfo.Clone());
            }


            if (ParentSprite != null)
            {
                foreach (var pathInfo in newPathSequence)
                {
                    pathInfo.StartPoint -= ParentSprite.Location;
                    pathInfo.EndPoint -= ParentSprite.Location;
                    pathInfo.MidPoint1 -= ParentSprite.Location;
                    pathInfo.MidPoint2 -= ParentSprite.Location;
                }
            }

            return newPathSequence.ToArray();
        }

        public void InitializeTrail(Color color, int startWidth, int endWidth,
            float secondsBeforeTrailFadesOut, bool resetAfterEachPath = true)
        {
            _pointerController.InitializeTrail(color, startWidth, endWidth, secondsBeforeTrailFadesOut, resetAfterEachPath);
        }

        /// <summary>
        /// Builds the sequences of paths the pointer will follow.
        /// 
        /// A path with a Group of -1 forms a sequence on its own.
        /// 
        /// Consecutive paths sharing the same Group value are
        /// placed together in one sequence.
        /// </summary>
        /// <param name="pathsInfo">List of paths to be pointed to</param>
        public void SetPathSequence(params PathInfo[] pathsInfo)
        {
            // Holds the run of consecutive same-group paths not yet stored. For groups
            // 1,1,-1,2,2,1 the result is [1,1], [-1], [2,2], [1]. The -1 flushes the first run and
            // stands alone, the last 1 flushes the 2s, and the final flush stores the last run.
            // New sequences are appended to any already stored; nothing is cleared.
            var pendingRun = new List<PathInfo>();

            foreach (var p in pathsInfo)
            {
                // Cloned so that the offset below never changes the caller's PathInfo objects.
                var newPath = p.Clone();

                if (ParentSprite != null)
                {
                    newPath.StartPoint += ParentSprite.Location;
                    newPath.EndPoint += ParentSprite.Location;
                    newPath.MidPoint1 += ParentSprite.Location;
                    newPath.MidPoint2 += ParentSprite.Location;
                }

                if (newPath.Group == -1)
                {
                    if (pendingRun.Count > 0)
                    {
                        _pathSequence.Add(pendingRun.ToArray());
                        pendingRun.Clear();
                    }

                    _pathSequence.Add(new PathInfo[] { newPath });
                    continue;
                }

                // Only the first element's group is compared, since every element in a run shares
                // it.
                if (pendingRun.Count > 0 &&
                    pendingRun[0].Group != newPath.Group)
                {
                    _pathSequence.Add(pendingRun.ToArray());
                    pendingRun.Clear();

                    pendingRun.Add(newPath);
                }
                else
                {
                    pendingRun.Add(newPath);
                }
            }

            if (pendingRun.Count > 0)
            {
                _pathSequence.Add(pendingRun.ToArray());
            }
        }

        public void Stop()
        {
            _pointerController.Stop();
        }

        public void ResetToFirstSequence()
        {
            // Only the indices are reset. The stored sequences are kept and the controller is not
            // stopped.
            _nextIndexToPlay = CurrentIndex = 0;
        }

        public float GetDistanceToClosestPoint(Point currentPosition)
        {
            return _pointerController.GetDistanceToClosestPoint(currentPosition);
        }

        public PointerWaitEvent PlayFirstSequence()
        {
            return PlaySequenceAtIndex(0);
        }

        public PointerWaitEvent PlayNextSequence()
        {
            return PlaySequenceAtIndex(_nextIndexToPlay);
        }

        public PointerWaitEvent ReplayLastSequence()
        {
            return PlaySequenceAtIndex(CurrentIndex);
        }

        /// <summary>
        /// An index at or past the sequence count plays nothing and leaves both indices unchanged,
        /// but a PointerWaitEvent is still returned.
        /// </summary>
        public PointerWaitEvent PlaySequenceAtIndex(int index)
        {
            // Cleared on every call, so for an out-of-range index IsPlaying reads false.
            HasStartBeenCalled = false;

            var pointerEvent = new PointerWaitEvent(this);
                
            if (index < _pathSequence.Count)
            {
                // Stopped first so that any sequence in progress is halted before the new one is
                // loaded.
                _pointerController.Stop();

                Logger.Debug(string.Format(
                    "Playing pointer: '{0}' sequence: '{1}'", MediaName, index));

                _pointerController.InitializePathSequence(_pathSequence[index]);
                PausableExtensions._internal_Start(this);
                
                // PlayNextSequence continues from index + 1, and ReplayLastSequence repeats this
                // index.
                CurrentIndex = index;
                _nextIndexToPlay = index + 1;
            }

            return pointerEvent;
        }

        public bool HasStartBeenCalled
        {
            get; set;
        }

        public bool HasOnStartedBeenCalled
        {
            get; set;
        }

        public int PauseCount
        {
            get;
            set;
        }

        public bool IsPaused
        {
            // Any positive PauseCount counts as paused.
            get { return ((IPausable)this).PauseCount > 0; }
        }

        public bool IsPlaying
        {
            // All three must hold: start has been called, the pointer is not paused, and the
            // controller itself reports playback.
            get { return ((IPausable)this).HasStartBeenCalled && !((IPausable)this).IsPaused && _pointerController.IsPlaying; }
        }

        public void OnStart()
        {
            _pointerController.Start();
        }

        public void OnStop()
        {
            _pointerController.Stop();
        }

        public void OnPause()
        {
            _pointerController.Pause();
        }
        
        public void OnResume()
        {
            _pointerController.Resume();
        }
    }
}
