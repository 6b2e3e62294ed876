/*
 * A flying object made of two graphics: a background, and an icon created as its child. The
 * background therefore carries location, visibility, z-order and collision for both. Download
 * returns one wait event per graphic, and ResizeAndPosition fits the icon into IconArea.
 */
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using System;

namespace Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica
{
    public class VAP_FlyingObject : IDisposable, IFlyingObject
    {
        public bool Correct { get; set; }

        public Rect IconArea { get; set; }

        public IGraphic Icon { get; private set; }
        public IGraphic IconBG { get; private set; }

        #region IFlyingObject Members

        // All positioning and z-index-ing is relative to the environment, where the IconBG defines the 
        //  positioning of the entire flying object
        public int ZIndex
        {
            get { return IconBG.ZIndex; }
            set { IconBG.ZIndex = value; }
        }

        public bool Visible
        {
            get { return IconBG.Visible; }
            set { IconBG.Visible = value; }
        }

        public Point Location
        {
            get { return IconBG.Location; }
            set { IconBG.Location = value; }
        }

        public bool MovementEnabled { get; set; }
        public bool IsCollidingWith(ISprite sprite)
        {

            // Collision is tested against the background only, so the icon's own bounds play no
            // part.
            return sprite.IsCollidingWith(IconBG);
        }
        #endregion

        public VAP_FlyingObject(IGraphicFactory graphicFactory, IMediaSet mediaset, string iconName, string bgName)
        {
            // Instantiate the background 
            IconBG = graphicFactory.Create(mediaset, bgName, null, false);

            // Instantiate the icon within the background (environment)
            Icon = graphicFactory.Create(mediaset, iconName, IconBG, false);
        }

        /// <summary>
        /// Returns the icon's event first, then the background's, so callers can wait on both
        /// before using the graphics.
        /// </summary>
        public DownloadWaitEvent[] Download()
        {
            return new[]
            {
                Icon.Download(),
                IconBG.Download()
            };
        }

        /// <summary>
        /// IconArea should be set before this call. The icon is sized to that area's width and
        /// height and moved to its top-left corner.
        /// </summary>
        public void ResizeAndPosition()
        {
            Icon.Resize(IconArea.Width, IconArea.Height, true, true, false);

            Icon.Location = IconArea.TopLeft;
        }

        public void Dispose()
        {
            Icon.Dispose();
            IconBG.Dispose();
        }
    }
}
