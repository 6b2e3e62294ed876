/*
 * Moves a detector graphic over a scene and reveals the hidden objects whose bounding boxes
 * collide with its detection rectangle. The constructor reparents the detection box and the mask
 * box to the detector graphic. Each Location set moves the graphic to the point plus
 * LocationOffset. If the detector is enabled, it then updates IsHidden on every registered object,
 * and finally it raises DetectorMoved. Jumped records a set to a point outside the current
 * detection area and stays true until EndJump is called.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class HiddenObjectDetector : IHiddenObjectDetector
    {
        private bool _showRect;
        private IRectangleSprite _detectionBox;
        private IRectangleSprite _maskBox;
        private bool _isEnabled;
        private List<IHiddenObject> _hiddenObjects;
        private EventHandler<PressEventArgs> _detectorMoved;
        private readonly Color DEFAULT_DEBUG_RECT_COLOR = new Color(0, 0, 255, 125);
        private readonly Color TRANSPARENT_COLOR = new Color(0, 0, 0, 0);

        /// <summary>
        /// detectionBox and maskBox are dereferenced immediately, so both must be non-null.
        /// </summary>
        public HiddenObjectDetector(IGraphic detector, IRectangleSprite detectionBox, IRectangleSprite maskBox)
        {
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }

            _hiddenObjects = new List<IHiddenObject>();
            DetectorGraphic = detector;
            DebugRectColor = DEFAULT_DEBUG_RECT_COLOR;
            _detectionBox = detectionBox;
            _maskBox = maskBox;
            _detectionBox.ChangeParentTo(DetectorGraphic);
            _maskBox.ChangeParentTo(DetectorGraphic);
            // Both rectangles start invisible; only ShowDebugRect can make the detection box
            // visible, and the mask box stays invisible here.
            _detectionBox.Visible = false;
            _maskBox.Visible = false;
            ShowDebugRect = false;
            _isEnabled = false;
            Jumped = false;
            DetectorGraphic.PassthroughEvents = true;
        }

        #region events

        public event EventHandler<PressEventArgs> DetectorMoved
        {
            add
            {
                _detectorMoved += value;
            }
            remove
            {
                if (_detectorMoved != null)
                    _detectorMoved -= value;
            }
        }

        #endregion
        public ILogger Logger { get; set; }

        public Color DebugRectColor { get; set; }

        public bool ShowDebugRect
        {
            get { return _showRect; }
            set
            {
                // DebugRectColor is read only at this moment, so a later color change shows only
                // after ShowDebugRect is set again.
                _showRect = value;
                _detectionBox.Visible = _showRect;
                _detectionBox.SetColor(_showRect ? DebugRectColor : TRANSPARENT_COLOR);
            }
        }

        public IGraphic DetectorGraphic { get; private set; }

        public Rect DetectionArea { get { return _detectionBox.ScreenRect; } }
        public Rect MaskArea { get { return _maskBox.ScreenRect; } }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value)
                {
                    Enable();
                }
                else
                {
                    Disable();
                }
            }
        }

        public bool Jumped { get; private set; }

        public Point Location
        {
            get { return DetectorGraphic.Location; }
            set
            {
                // The test uses the detection area before the move: with a box at (0,0,100,100),
                // setting (150,20) marks Jumped.
                if (!DetectionArea.Contains(value))
                {
                    Jumped = true;
                }

                // The stored location is the requested point shifted by LocationOffset, so
                // Location reads back the shifted value.
                DetectorGraphic.Location = value + LocationOffset;
                UpdateHiddenObjects();
                // Subscribers receive null event args on every move.
                _detectorMoved.RaiseEvent(this, null);
            }
        }

        public Point LocationOffset { get; set; }

        private void UpdateHiddenObjects()
        {
            // While disabled, moves leave every object's IsHidden at its last value.
            if (!IsEnabled) return;

            foreach (var o in _hiddenObjects)
            {
                // An object is revealed only while its BoundingBox collides with the detection
                // box, and it is hidden again once it leaves.
                o.IsHidden = !_detectionBox.IsCollidingWith(o.BoundingBox);
            }
        }
        public void Enable()
        {
            _isEnabled = true;
            DetectorGraphic.Enable();
        }

        public void Disable()
        {
            _isEnabled = false;
            DetectorGraphic.Disable();
        }

        public void AddHiddenObject(IHiddenObject o)
        {
            // The same object can be added twice and is then updated twice per move.
            _hiddenObjects.Add(o);
        }

        public void ClearHiddenObjects()
        {
            _hiddenObjects.Clear();
        }

        public IEnumerable<IHiddenObject> HiddenObjects
        {
            // Returns the live list, so later adds and clears show through this enumerable.
            get { return _hiddenObjects; }
        }

        public void EndJump()
        {
            Jumped = false;
        }
    }
}
