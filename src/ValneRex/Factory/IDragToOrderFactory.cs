/*
 * Builds a drag-to-order list from string-order pairs placed at a location and width. Create
 * returns a Task, while CreateWithMediaset returns the component directly and adds correct and
 * incorrect mark graphics; both default the font size to 24 and the font family to its default.
 */
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Media;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IDragToOrderFactory
    {
        Task<IDragToOrder> Create(

            List<StringOrderPair> stringOrderPairs, 
            Point location, 
            double width,

            // Optional Parameters
            double fontSize = 24.0d,
            FontFamily fontFamily = default(FontFamily)

        );

        IDragToOrder CreateWithMediaset(

            IMediaSet mediaSet,
            string correctMarkName,
            string incorrectMarkName,
            List<StringOrderPair> stringOrderPairs,
            Point location,
            double width,
            
            // Optional Parameters
            double fontSize = 24.0d,
            FontFamily fontFamily = default(FontFamily)

        );
    }
}
