/*
 * Holds one tab's data with no behaviour of its own: a category, a normal and a highlight graphic,
 * an audio clip and a list of Icon objects, each property just reading or writing its backing
 * field.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Sprites;

namespace SelvoVel.MyWordBook
{
    public class Tab
    {
        #region Fields
        private MyWordBookCategory _category;
        private IGraphic _image;
        private IGraphic _highlightImage;
        private IAudio _iAudio;
        private List<Icon> _icons;
        #endregion
        #region Properties
        public MyWordBookCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public IGraphic Image
        {
            get { return _image; }
            set { _image = value; }
        }
        public IGraphic HighlightImage
        {
            get { return _highlightImage; }
            set { _highlightImage = value; }
        }
        public IAudio IAudio
        {
            get { return _iAudio; }
            set { _iAudio = value; }
        }
        /// <summary>
        /// The setter keeps the given list reference rather than a copy, so later changes through
        /// either reference are seen by both; null is stored as is.
        /// </summary>
        public List<Icon> Icons
        {
            get { return _icons; }
            set { _icons = value; }
        }
        #endregion
    }
}
