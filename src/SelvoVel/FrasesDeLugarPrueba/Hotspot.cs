/*
 * Pairs a graphic with a location sound and a position index, and shows, hides or blinks that
 * graphic. The hotspot starts hidden, and its Location is read from the graphic only once, at
 * construction.
 */
using System;

using ValneRex.Sprites;
using QuaviTix;
using SelvoVel;

namespace SelvoVel.FrasesDeLugarPrueba
{
    public class Hotspot
    {
        public IGraphic HotspotGraphic;
        public IAudio LocationAudio;

        private int index;
        public int Index
        {
            get { return index; }
            private set { this.index = value; }
        }

        private QuaviTix.Point location;
        public QuaviTix.Point Location
        {
            get { return location; }
            private set { this.location = value; }
        }

        /// <summary>
        /// The graphic must not be null, since the constructor sets its visibility and reads its
        /// location at once.
        /// </summary>
        public Hotspot(IGraphic hotspotGraphic, IAudio locAudio, int order)
        {
            HotspotGraphic = hotspotGraphic;
            HotspotGraphic.Visible = false;
            LocationAudio = locAudio;
            Location = HotspotGraphic.Location;
            this.Index = order;
        }


        public void Show()
        {
            HotspotGraphic.Visible = true;
        }

        public void Hide()
        {
            HotspotGraphic.Visible = false;
        }

        /// <summary>
        /// Visibility is set first, so a hidden hotspot appears while it flashes.
        /// </summary>
        public void StartFlashing()
        {
            HotspotGraphic.Visible = true;
            HotspotGraphic.StartBlinking();
        }

        /// <summary>
        /// The graphic is also hidden, so flashing always ends with the hotspot invisible.
        /// </summary>
        public void StopFlashing()
        {
            HotspotGraphic.StopBlinking();
            HotspotGraphic.Visible = false;
        }
    }
}
