/*
 * Moves a pointer picture along a list of paths in order, with the option of a trail. A nested
 * PathWalker component calls Step once per frame. Step either counts down the delay between paths
 * or moves the pointer one position along the current path. When the path raises PathEnded, Step
 * starts the next walk of the same path, waits before the next path, or ends the sequence. A new
 * path object is built for every walk, and its end event sets _pathEnded, which Step checks after
 * each move.
 */
using System;
using QuaviTix;
using ValneRex.DirectionalPath;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// A pointer picture that walks a sequence of paths on the stage, one step a frame, optionally
    /// drawing a trail. Each path is walked Repeat times (at least once), and the next path starts
    /// DelayNextSequenceSeconds after it.
    /// </summary>
    public class UnityPointerController : UnityImageController, IPointerController
    {
        /// <summary>
        /// Starts empty, so Start and GetDistanceToClosestPoint work before any sequence is set.
        /// </summary>
        private PathInfo[] _paths = new PathInfo[0];
        private PathBase _path;
        private int _pathIndex;
        private int _walksLeft;
        private float _waitSeconds;
        private bool _pathEnded;
        private bool _paused;
        private bool _resetTrailAfterEachPath;

        public UnityPointerController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger)
            : base(gameObjectFactory, tween, logger)
        {
            // The walker is a component of the pointer's game object; its Update is what drives
            // Step each frame.
            new PathWalker(GameObject, this);
        }

        public bool IsPlaying { get; private set; }

        public void InitializeTrail(QuaviTix.Color color, int startWidth, int endWidth, float secondsBeforeTrailFadesOut, bool resetAfterEachPath)
        {
            AttachTrail(color, startWidth, endWidth, secondsBeforeTrailFadesOut);
            _resetTrailAfterEachPath = resetAfterEachPath;
        }

        public void InitializePathSequence(PathInfo[] paths)
        {
            Stop();
            // Null is treated as an empty sequence. Stop runs first, so a sequence that was
            // playing halts before the list changes.
            _paths = paths ?? new PathInfo[0];
        }

        /// <summary>
        /// Distance from the point to the nearest point of any path of the sequence.
        /// </summary>
        public float GetDistanceToClosestPoint(QuaviTix.Point currentPosition)
        {
            // With no paths, the result stays float.MaxValue. Each call builds new path objects
            // just to measure distance.
            var distance = float.MaxValue;

            foreach (var pathInfo in _paths)
            {
                distance = Math.Min(distance, CreatePath(pathInfo).GetDistanceToClosestPoint(currentPosition.ToVector3()));
            }

            return distance;
        }

        /// <summary>
        /// Restarts from the first path even if the sequence was already playing. An empty sequence
        /// does nothing.
        /// </summary>
        public void Start()
        {
            if (_paths.Length == 0)
            {
                return;
            }

            IsPlaying = true;
            _paused = false;
            _pathIndex = 0;
            BeginPath();
        }

        /// <summary>
        /// The pointer stays where it is, and the trail is stopped.
        /// </summary>
        public void Stop()
        {
            IsPlaying = false;
            _paused = false;
            StopTrailing();
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        private void BeginPath()
        {
            var pathInfo = _paths[_pathIndex];
            // A Repeat of 0 or less still walks the path once.
            _walksLeft = Math.Max(1, pathInfo.Repeat);
            _waitSeconds = 0;
            BeginWalk();
        }

        /// <summary>
        /// Puts the pointer on the start of the current path.
        /// </summary>
        private void BeginWalk()
        {
            var pathInfo = _paths[_pathIndex];
            _path = CreatePath(pathInfo);
            // Each walk has its own path object, so a handler left on an earlier path cannot mark
            // this walk as ended.
            _path.PathEnded += (sender, args) => _pathEnded = true;
            _pathEnded = false;

            PlaceAt(_path.StartVector);

            // With reset on, the trail is cut at every walk's start. Without it, one trail carries
            // on across the walks.
            if (_resetTrailAfterEachPath)
            {
                StopTrailing();
            }

            StartTrailing();
        }

        private void Step()
        {
            if (!IsPlaying || _paused)
            {
                return;
            }

            // Pause freezes the delay countdown as well as the movement.
            if (_waitSeconds > 0)
            {
                _waitSeconds -= Time.deltaTime;

                // The frame whose countdown reaches zero only puts the pointer on the next path's
                // start; movement begins on the next frame.
                if (_waitSeconds <= 0)
                {
                    BeginPath();
                }

                return;
            }

            var position = GameObject.Transform.Position;
            // The path works in the plane with z at 0; PlaceAt brings back the pointer's own
            // depth.
            PlaceAt(_path.GetNextPosition(new Vector3(position.x, position.y, 0)));

            if (!_pathEnded)
            {
                return;
            }

            // For example, with Repeat 2 the first end drops _walksLeft from 2 to 1 and walks
            // again, and the second end drops it to 0 and moves on to the next path.
            if (--_walksLeft > 0)
            {
                BeginWalk();
            }
            else if (++_pathIndex < _paths.Length)
            {
                // The delay belongs to the path that just ended, which is why the previous index
                // is used. A delay of 0 or less starts the next path at once.
                _waitSeconds = _paths[_pathIndex - 1].DelayNextSequenceSeconds;

                if (_waitSeconds <= 0)
                {
                    BeginPath();
                }
            }
            else
            {
                // After the last path the pointer stays on its end point; the trail is not stopped
                // here.
                IsPlaying = false;
            }
        }

        /// <summary>
        /// Keeps the pointer's depth.
        /// </summary>
        private void PlaceAt(Vector3 point)
        {
            GameObject.Transform.Position = new Vector3(point.x, point.y, GameObject.Transform.Position.z);
        }

        /// <summary>
        /// Stage points are taken to engine space (origin in the middle, y up).
        /// </summary>
        private static PathBase CreatePath(PathInfo pathInfo)
        {
            Vector3 start = pathInfo.StartPoint.ToVector3();
            Vector3 end = pathInfo.EndPoint.ToVector3();

            switch (pathInfo.PathType)
            {
                // Both arc types use only the start and the first mid point; EndPoint is not used.
                case PathType.Circle:
                case PathType.ThreePointArc:
                    return new CirclePath(pathInfo.Speed, start, pathInfo.MidPoint1.ToVector3());
                case PathType.Bezier:
                case PathType.BezierCurve:
                    return new BezierPath(pathInfo.Speed, start, pathInfo.MidPoint1.ToVector3(), pathInfo.MidPoint2.ToVector3(), end);
                case PathType.HorizontalLine:
                    return new HorizontalLinePath(pathInfo.Speed, start, end);
                case PathType.VerticalLine:
                    return new VerticalLinePath(pathInfo.Speed, start, end);
                // Any other path type is walked as a straight sloped line from start to end.
                default:
                    return new SlopedLinePath(pathInfo.Speed, start, end);
            }
        }

        /// <summary>
        /// Walks the pointer every frame.
        /// </summary>
        private class PathWalker : ComponentBase
        {
            private readonly UnityPointerController _controller;

            public PathWalker(GameObjectBase gameObject, UnityPointerController controller)
                : base(gameObject)
            {
                _controller = controller;
            }

            protected override void Update()
            {
                _controller.Step();
            }
        }
    }
}
