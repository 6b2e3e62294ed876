/*
 * Groups the copies of one word's stamp and tracks which copy is the current draggable icon.
 * GraphicGroupZIndex hands out rising numbers to stamps and is shared across groups.
 * GraphicStampGroup subscribes to each stamp's press and placement events and re-raises them with
 * the group as sender. Its active stamp is the first copy not in the scene, turned into an icon at
 * the group's location. Flashing and move-back act on that active stamp, so
 * SetNextAvailableGraphicAsDraggableIcon must have run first.
 */
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Sprites;

namespace SelvoVel.ExploreEverydayWords
{
    public class GraphicGroupZIndex
    {
        private int _nextIndex;

        /// <summary>
        /// Pre-increment: the first call returns 1, then 2, and so on.
        /// </summary>
        public int Next()
        {
            return ++_nextIndex;
        }
    }

    public class GraphicStampGroup:IDisposable
    {
        private readonly GraphicStamp[] _graphicStamps;
        private readonly Point _iconLocation;

        /// <summary>
        /// Null until SetNextAvailableGraphicAsDraggableIcon runs; IsFlashing and the flash and
        /// move-back methods use it without a null check, while the Get and Reset methods check.
        /// </summary>
        private GraphicStamp _activeStamp;

        private Rect _lastDroppedArea;

        /// <summary>
        /// Set by the activity; nothing in this class reads or changes it.
        /// </summary>
        public bool FirstItemPlaced { get; set; }

        public bool IsFlashing => _activeStamp.IsFlashing;

        private EventHandler<GraphicStampEventArgs> _pressBegan;
        public event EventHandler<GraphicStampEventArgs> PressBegan
        {
            add { _pressBegan += value; }
            remove { _pressBegan -= value; }
        }

        private EventHandler _graphicPlacedInScene;
        public event EventHandler GraphicPlacedInScene
        {
            add { _graphicPlacedInScene += value; }
            remove { _graphicPlacedInScene -= value; }
        }

        public GraphicStampGroup(GraphicStamp[] graphicStamps, Point iconLocation)
        {
            _graphicStamps = graphicStamps;
            _iconLocation = iconLocation;

            foreach (var graphicStamp in graphicStamps)
            {
                graphicStamp.GraphicStampPlacedInScene += GraphicStampOnGraphicStampPlacedInScene;
                graphicStamp.GraphicStampPressBegan += GraphicStampOnGraphicStampPressBegan;
            }
        }

        private void GraphicStampOnGraphicStampPressBegan(object sender, GraphicStampEventArgs graphicStampEventArgs)
        {
            _pressBegan.RaiseEvent(this, graphicStampEventArgs);
        }

        private void GraphicStampOnGraphicStampPlacedInScene(object sender, EventArgs eventArgs)
        {
            var currentStamp = (GraphicStamp)sender;

            // The rectangle is stored before the event is raised so handlers can already read it
            // through GetRectangleOfLastDroppedIcon.
            _lastDroppedArea = currentStamp.Rectangle;
                
            _graphicPlacedInScene.RaiseEvent(this, EventArgs.Empty);
        }

        public bool AtLeastOneStampPlaced()
        {
            return _graphicStamps.Any(graphicStamp => graphicStamp.IsPlacedInScene);
        }

        /// <summary>
        /// Scans in array order, and the first copy not in the scene becomes the icon; for example,
        /// with copies 0 and 1 placed, copy 2 is picked. If every copy is placed, the active stamp
        /// stays as it was.
        /// </summary>
        public void SetNextAvailableGraphicAsDraggableIcon()
        {
            for (var i = 0; i < _graphicStamps.Length; i++)
            {
                var graphicStamp = _graphicStamps[i];

                if (graphicStamp.IsPlacedInScene) continue;

                graphicStamp.ConvertToIcon(_iconLocation);
                graphicStamp.EnableDragging();

                _activeStamp = graphicStamp;

                break;
            }
        }

        public void StopFlashingIcon()
        {
            if (_activeStamp.IsFlashing)
            {
                _activeStamp.StopFlashing();
            }
        }

        public void StartFlashingIcon()
        {
            _activeStamp.StartFlashing();
        }

        public Rect GetRectangleOfCurrentIcon()
        {
            // Returns a default Rect when no stamp is active yet.
            var rect = new Rect();

            if (_activeStamp != null)
            {
                rect = _activeStamp.Rectangle;
            }

            return rect;
        }

        public Rect GetRectangleOfLastDroppedIcon()
        {
            return _lastDroppedArea;
        }

        public IAudio GetAudioOfCurrentIcon()
        {
            IAudio audio = null;

            if (_activeStamp != null)
            {
                audio = _activeStamp.IAudio;
            }

            return audio;
        }

        public void ResetActiveStamp()
        {
            if (_activeStamp != null)
            {
                _activeStamp.DisableDragging();
                _activeStamp.MoveBackToOriginalLocation();
            }
        }

        public void SetActiveIconBackToOriginalLocation()
        {
            _activeStamp.MoveBackToOriginalLocation();
        }

        public void Disable()
        {
            foreach (var graphic in _graphicStamps)
            {
                graphic.Disable();
            }
        }

        public void Enable()
        {
            foreach (var stamp in _graphicStamps)
            {
                stamp.Enable();
            }
        }

        public void DisablePlacedIcon()
        {
            foreach (var stamp in _graphicStamps)
            {
                if (stamp.IsPlacedInScene)
                {
                    stamp.Disable();
                }
            }
        }

        public void Reset()
        {
            // Selection runs after each stamp's reset, so at the end the active stamp is the first
            // copy not in the scene.
            foreach (var stamp in _graphicStamps)
            {
                stamp.Reset();
                SetNextAvailableGraphicAsDraggableIcon();
            }
        }

        public void Dispose()
        {
            // Outside handlers are dropped and the stamps are unsubscribed before each stamp is
            // disposed.
            _pressBegan = null;
            _graphicPlacedInScene = null;
            foreach (var stamp in _graphicStamps)
            {
                stamp.GraphicStampPlacedInScene -= GraphicStampOnGraphicStampPlacedInScene;
                stamp.GraphicStampPressBegan -= GraphicStampOnGraphicStampPressBegan;
                stamp.Dispose();
            }
        }
    }
}
