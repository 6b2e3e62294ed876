/*
 * Drives a row of bar graphics and an optional visualization graphic from one level value between
 * calls to Start and Stop. Start registers Sample with the state manager, and each call blends a
 * new sample into _level before Show redraws from it. Place and Show are the only paths that
 * update the sprites. The setters for position and visibility call them, so every change takes
 * effect at once. Dispose stops sampling and disposes only the bars.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Shows the input level while it runs: as a bar, a row of graphics (offset by xOffset,
    /// yOffset each) lit up to the level; scaling, the visualization graphic grown to the level.
    /// With fake sampling the level is made up from random samples; otherwise it stays at rest.
    /// </summary>
    public class MicVisualizer : IMicVisualizer
    {
        private readonly IGraphic _visualizationGraphic;
        private readonly List<IGraphic> _bars = new List<IGraphic>();
        private readonly VisualizationType _visualizationType;
        private readonly double _xOffset;
        private readonly double _yOffset;
        private readonly bool _useFakeSampling;
        private readonly IRandomFactory _randomFactory;
        private readonly StateManager _stateManager;
        private Point _location;
        private Point _regPoint;
        private bool _visible = true;
        private int _zIndex;
        /// <summary>
        /// Level from 0 up; with samples between 0 and 1 it stays between 0 and 1.
        /// </summary>
        private double _level;
        private bool _running;

        public MicVisualizer(IGraphic visualizationGraphic, IGraphicFactory graphicFactory, IMediaSet mediaSet, string visualizationGraphicMediaName, VisualizationType visualizationType,
            int numberOfGraphics, double xOffset, double yOffset, ISprite parent, bool useFakeSampling, IRandomFactory randomFactory, StateManager stateManager)
        {
            _visualizationGraphic = visualizationGraphic;
            _visualizationType = visualizationType;
            _xOffset = xOffset;
            _yOffset = yOffset;
            _useFakeSampling = useFakeSampling;
            _randomFactory = randomFactory;
            _stateManager = stateManager;

            for (int i = 0; i < numberOfGraphics; i++)
            {
                // Every bar is the same graphic, parented to the given parent.
                _bars.Add(graphicFactory.Create(mediaSet, visualizationGraphicMediaName, parent));
            }
            // The visualization graphic is moved under the parent only when it has no parent yet.
            if (_visualizationGraphic != null && parent != null && _visualizationGraphic.ParentSprite == null)
            {
                _visualizationGraphic.ChangeParentTo(parent);
            }

            Place();
            // With the level at 0, every bar starts hidden.
            Show();
        }

        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                Place();
            }
        }

        public Point RegPoint
        {
            get { return _regPoint; }
            set
            {
                _regPoint = value;
                Place();
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Show();
            }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                foreach (var sprite in Sprites)
                {
                    sprite.ZIndex = value;
                }
            }
        }

        private IEnumerable<IGraphic> Sprites
        {
            // The visualization graphic is included only when there is one, so the ZIndex setter
            // reaches it too.
            get { return _visualizationGraphic != null ? _bars.Concat(new[] { _visualizationGraphic }) : _bars; }
        }

        public void Start()
        {
            // Guarded so that Sample is registered once, however often Start is called.
            if (!_running)
            {
                _running = true;
                _stateManager.RegisterAction(Sample);
            }
        }

        /// <summary>
        /// Stops and shows the level at rest.
        /// </summary>
        public void Stop()
        {
            _running = false;
            _stateManager.UnRegisterAction(Sample);
            _level = 0;
            Show();
        }

        private void Sample()
        {
            var sample = _useFakeSampling ? _randomFactory.NextDouble() : 0;
            // Each sample is averaged with the last level: 0.8 after 0 gives 0.4, then 0.8 again
            // gives 0.6. Without fake sampling the sample is 0, so the level halves on each call.
            _level = (_level + sample) / 2;
            Show();
        }

        private void Place()
        {
            // Example: location (100, 50), reg point (10, 0) and an xOffset of 20 put three bars
            // at x 90, 110 and 130.
            var origin = _location - _regPoint;
            for (int i = 0; i < _bars.Count; i++)
            {
                _bars[i].Location = new Point(origin.X + i * _xOffset, origin.Y + i * _yOffset);
            }
            if (_visualizationGraphic != null)
            {
                _visualizationGraphic.Location = origin;
            }
        }

        /// <summary>
        /// Lights the bars up to the level, or scales the graphic to it.
        /// </summary>
        private void Show()
        {
            // Math.Round rounds halves to even, so a level of 0.5 over five bars gives 2.5, which
            // lights two bars.
            var lit = (int)System.Math.Round(_level * _bars.Count);
            for (int i = 0; i < _bars.Count; i++)
            {
                _bars[i].Visible = _visible && i < lit;
            }

            if (_visualizationGraphic != null)
            {
                _visualizationGraphic.Visible = _visible;
                // Never below 10 percent of natural size: level 0 gives 0.1 and level 1 gives the
                // full size.
                var scale = 0.1 + 0.9 * _level;
                // Visualization types other than these two leave the graphic's size as it is.
                switch (_visualizationType)
                {
                    case VisualizationType.Scaling:
                        _visualizationGraphic.Resize(_visualizationGraphic.NaturalWidth * scale, _visualizationGraphic.NaturalHeight * scale);
                        break;
                    case VisualizationType.HorizontalScaling:
                        _visualizationGraphic.Resize(_visualizationGraphic.NaturalWidth * scale, _visualizationGraphic.NaturalHeight);
                        break;
                }
            }
        }

        /// <summary>
        /// Stops and disposes the bar graphics; the visualization graphic stays its owner's.
        /// </summary>
        public void Dispose()
        {
            Stop();
            // Clearing leaves the list empty, so a later Show or Place does nothing to the
            // disposed bars.
            _bars.ForEach(bar => bar.Dispose());
            _bars.Clear();
        }
    }
}
