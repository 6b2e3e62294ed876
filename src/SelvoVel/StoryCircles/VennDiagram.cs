/*
 * Groups three diagram regions, left, middle and right, all built from the same data provider, and
 * forwards showing, enabling, graying, flashing and downloading to each of them. Single-region
 * actions are routed through a lookup by location, and hit results are mapped back to a region by
 * comparing background sprites by reference. Highlighting keeps at most one background highlighted
 * at a time.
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
    public class VennDiagram
    {
        #region Constructors and Methods

        public VennDiagram(
            IMediaSet mediaSet,
            IGraphicFactory graphicFactory,
            StoryCirclesDataProvider storyCirclesDataProvider)
        {
            _leftRegion = new DiagramRegion(
                RegionLocation.Left, mediaSet, graphicFactory, storyCirclesDataProvider);
            _rightRegion = new DiagramRegion(
                RegionLocation.Right, mediaSet, graphicFactory, storyCirclesDataProvider);
            _centerRegion = new DiagramRegion(
                RegionLocation.Middle, mediaSet, graphicFactory, storyCirclesDataProvider);
        }

        public void Show()
        {
            _leftRegion.Show();
            _centerRegion.Show();
            _rightRegion.Show();
        }

        /// <summary>
        /// Relies on the IsGrayed state that Gray sets, so regions grayed through GrayRegion stay
        /// disabled while the others are enabled again.
        /// </summary>
        public void EnableNonGray()
        {
            if (!_leftRegion.Background.IsGrayed) _leftRegion.Enable();
            if (!_centerRegion.Background.IsGrayed) _centerRegion.Enable();
            if (!_rightRegion.Background.IsGrayed) _rightRegion.Enable();
        }

        /// <summary>
        /// Calls Enable, which ungrays as well, so every region comes back ungrayed and enabled.
        /// </summary>
        public void EnableAll()
        {
            _leftRegion.Enable();
            _centerRegion.Enable();
            _rightRegion.Enable();
        }

        public void Disable()
        {
            _leftRegion.Disable();
            _centerRegion.Disable();
            _rightRegion.Disable();
        }

        public void StartFlashingRegion(RegionLocation regionLocation)
        {
            DiagramRegion diagramRegion = GetRegion(regionLocation);
            diagramRegion.StartFlashing();
        }

        public void StopFlashingRegion(RegionLocation regionLocation)
        {
            DiagramRegion diagramRegion = GetRegion(regionLocation);
            diagramRegion.StopFlashing();
        }

        public void GrayRegion(RegionLocation regionLocation)
        {
            DiagramRegion diagramRegion = GetRegion(regionLocation);
            diagramRegion.Gray();
        }

        public void UngrayRegion(RegionLocation regionLocation)
        {
            DiagramRegion diagramRegion = GetRegion(regionLocation);
            diagramRegion.Ungray();
        }
        
        public void Ungray()
        {
            _leftRegion.Ungray();
            _centerRegion.Ungray();
            _rightRegion.Ungray();
        }

        /// <summary>
        /// The events come out in left, middle, right order, three or four for each region, so the
        /// array holds nine to twelve entries.
        /// </summary>
        public WaitEvent[] Download()
        {
            var waitEventList = new List<WaitEvent>();

            waitEventList.AddRange(_leftRegion.Download());
            waitEventList.AddRange(_centerRegion.Download());
            waitEventList.AddRange(_rightRegion.Download());

            return waitEventList.ToArray();
        }

        /// <summary>
        /// Any value other than the three locations yields null, and the public callers would then
        /// throw when they call a method on it.
        /// </summary>
        private DiagramRegion GetRegion(RegionLocation regionLocation)
        {
            switch (regionLocation)
            {
                case RegionLocation.Left:
                    return _leftRegion;
                case RegionLocation.Middle:
                    return _centerRegion;
                case RegionLocation.Right:
                    return _rightRegion;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Both sides of the comparison are interface types, so this is a reference comparison
        /// against each background; a sprite that is not one of them, or null, gives null.
        /// </summary>
        public DiagramRegion FindRegionByBackground(ISprite region)
        {
            if (_leftRegion.Background == region)
            {
                return _leftRegion;
            }

            if (_rightRegion.Background == region)
            {
                return _rightRegion;
            }

            if (_centerRegion.Background == region)
            {
                return _centerRegion;
            }

            return null;
        }

        /// <summary>
        /// Every region is checked, so the matching background is highlighted and all the others
        /// lose their highlight; a sprite matching none unhighlights all three.
        /// </summary>
        public void HighlightRegionByBackground(ISprite region)
        {
            HighlightIfNecessary(region, _leftRegion);
            HighlightIfNecessary(region, _rightRegion);
            HighlightIfNecessary(region, _centerRegion);
        }

        private void HighlightIfNecessary(ISprite sprite, DiagramRegion region)
        {
            if (region.Background == sprite)
            {
                // The state is checked first so Highlight and Unhighlight are only called when the
                // state actually changes, even when this runs repeatedly.
                if (!region.Background.IsHighlighted)
                {
                    region.Background.Highlight();
                }
            }
            else
            {
                if (region.Background.IsHighlighted)
                {
                    region.Background.Unhighlight();
                }
            }
        }

        public void UnhighlightAll()
        {
            if (_leftRegion.Background.IsHighlighted) _leftRegion.Background.Unhighlight();
            if (_rightRegion.Background.IsHighlighted) _rightRegion.Background.Unhighlight();
            if (_centerRegion.Background.IsHighlighted) _centerRegion.Background.Unhighlight();
        }

        #endregion

        #region Fields

        private readonly DiagramRegion _leftRegion;
        private readonly DiagramRegion _centerRegion;
        private readonly DiagramRegion _rightRegion;

        #endregion

        public DiagramRegion leftRegion
        {
            get { return _leftRegion; }
        }

        public DiagramRegion rightRegion
        {
            get { return _rightRegion; }
        }

        public DiagramRegion centerRegion
        {
            get { return _centerRegion; }
        }
    }
}
