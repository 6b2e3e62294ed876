/*
 * Builds one region of a three-part diagram from a list of positions and media names that the data
 * provider returns for the region, and creates its background, highlight and icon graphics. The
 * caller downloads the graphics, calls Show to place them and stack them, then adds buttons one at
 * a time into fixed slots. Enable, Disable, Gray and Ungray all act on the background graphic
 * alone, which both tints it and sets whether it is enabled.
 */
#region

using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

#endregion

namespace SelvoVel.StoryCircles
{
    public class DiagramRegion
    {
        #region Constructors and Methods

        public DiagramRegion(
            RegionLocation location,
            IMediaSet mediaSet,
            IGraphicFactory graphicFactory,
            StoryCirclesDataProvider storyCirclesDataProvider)
        {
            _regionLocation = location;

            // The list is read by position: 0 region location, 1 highlight location, 3 and 4 icon
            // locations, 5 to 7 button offsets, 8 and 9 icon media, 10 and 12 background and
            // highlight media.
            List<object> list = storyCirclesDataProvider.RegionInfo(location);

            _location = (Point)list[0];
            var iconLocation = (Point)list[1];
            _icon1Location = (Point)list[3];
            // A null entry 4 means the region has no second icon, so its graphic is never created
            // and is skipped by Download and Show.
            if (list[4] != null)
            {
                _hasIcon2 = true;
                _icon2Location = (Point)list[4];
                _icon2 = graphicFactory.Create(mediaSet, (string)list[9], null, false);
            }

            _buttonLocations = new List<Point>();

            _buttonLocations.Add((Point)list[5]);
            _buttonLocations.Add((Point)list[6]);

            // A null entry 7 leaves two button slots instead of three.
            if (list[7] != null)
            {
                _buttonLocations.Add((Point)list[7]);
            }

            _icon1 = graphicFactory.Create(mediaSet, (string)list[8], null, false);

            _region = graphicFactory.Create(mediaSet, (string)list[10], null, false);
            _regionHi = graphicFactory.Create(mediaSet, (string)list[12], _region, false);

            // The highlight graphic takes its position from entry 1, not from the region location.
            _regionHi.Location = iconLocation;

            _region.HighlightSprite = _regionHi;

            // Gray with alpha 120 of 255, so a grayed region is tinted rather than hidden.
            _region.GrayEffect = new TintEffect { TintColor = new Color(Colors.Gray.R, Colors.Gray.G, Colors.Gray.B, 120) };
        }

        /// <summary>
        /// Returns three or four wait events, the fourth only when a second icon exists.
        /// </summary>
        public IEnumerable<WaitEvent> Download()
        {
            var result = new List<WaitEvent>();

            result.Add(_region.Download());
            result.Add(_icon1.Download());
            result.Add(_regionHi.Download());

            if (_hasIcon2) result.Add(_icon2.Download());

            return result;
        }

        public void Show()
        {
            _region.Location = _location;
            // The middle region gets ZIndex 11 against 10 for the sides, so where regions overlap
            // the middle one is stacked above them.
            if (_regionLocation == RegionLocation.Middle)
            {
                _region.ZIndex = CenterZindex;
            }
            else
            {
                _region.ZIndex = DiagramZindex;
            }

            _icon1.Location = _icon1Location;
            _icon1.ZIndex = IconZindex;

            if (_hasIcon2)
            {
                _icon2.Location = _icon2Location;
                _icon2.ZIndex = IconZindex;
            }
        }

        public void Enable()
        {
            _region.Ungray();
            _region.Enable();
        }

        public void Disable()
        {
            _region.Gray();
            _region.Disable();
        }

        /// <summary>
        /// Slots fill in the order buttons are added; once every slot is taken, another call makes
        /// the list indexer throw.
        /// </summary>
        public void AddButton(Button button)
        {
            button.IsInDiagram = true;
            // With the registration point at (0, 0), Location is the graphic's top-left corner,
            // which SetLocation relies on to centre it.
            button.ButtonGraphic.RegPoint = new Point(0, 0);
            // Resize runs before SetLocation so the centring uses the size the graphic reports
            // after resizing.
            button.Resize(.75);
            SetLocation(button, _buttonLocations[_buttonList.Count()]);
            _buttonList.Add(button);
        }

        /// <summary>
        /// Centres the button on the region location plus the slot offset; for location (100, 50),
        /// offset (20, 30) and a 40 by 20 graphic, the centre is (120, 80) and Location becomes
        /// (100, 70).
        /// </summary>
        private void SetLocation(Button button, Point offset)
        {
            var point = new Point(_location.X + offset.X, _location.Y + offset.Y);
            Point bounds = new Point(point.X - (button.ButtonGraphic.Width / 2.0), point.Y - (button.ButtonGraphic.Height / 2.0));

            button.Location = bounds;
        }

        #endregion

        #region Fields

        private const int DiagramZindex = 10;
        private const int CenterZindex = 11;
        /// <summary>
        /// Above both region levels, so icons stay visible over any overlapping region.
        /// </summary>
        private const int IconZindex = 14;

        private Point _location;

        private readonly Point _icon1Location;
        private readonly Point _icon2Location;

        private readonly List<Point> _buttonLocations;

        private readonly IGraphic _icon1;
        private readonly IGraphic _icon2;

        private readonly IGraphic _region;

        private readonly List<Button> _buttonList = new List<Button>();

        private readonly RegionLocation _regionLocation;
        private readonly bool _hasIcon2;
        private readonly IGraphic _regionHi;

        #endregion

        #region Public Properties

        public IGraphic Background
        {
            get { return _region; }
        }

        public RegionLocation Region
        {
            get { return _regionLocation; }
        }

        #endregion

        public void StartFlashing()
        {
            _region.StartFlashing();
        }

        public void StopFlashing()
        {
            _region.StopFlashing();
        }

        public void Gray()
        {
            _region.Gray();
            _region.Disable();
        }

        public void Ungray()
        {
            _region.Ungray();
            _region.Enable();
        }

        public bool IsPointOverDiagram(Point point)
        {
            return _region.ScreenRect.Contains(point);
        }
    }
}
