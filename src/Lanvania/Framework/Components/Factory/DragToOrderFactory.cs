using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Tasks;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;

namespace Lanvania.Framework.Components.Factory
{
    /// <summary>
    /// Two ways to build a drag to order. One loads the default media set asynchronously and uses
    /// fixed mark names. The other uses a media set the caller has already loaded, with mark names
    /// the caller chooses.
    /// </summary>
    public class DragToOrderFactory : IDragToOrderFactory
    {
        /// <summary>
        /// The asynchronous Create uses the marks named "CorrectMark" and "IncorrectMark" from this
        /// set, so the set must contain media with those names.
        /// </summary>
        protected const string DefaultMediaSet = "Component_DragToOrder";

        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IMediaSetFactory MediaSetFactory;
        protected readonly ITextFactory TextFactory;
        protected readonly IRectangleFactory RectangleFactory;

        public DragToOrderFactory(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSetFactory mediaSetFactory)
        {
            GraphicFactory = graphicFactory;
            RectangleFactory = rectangleFactory;
            TextFactory = textFactory;
            MediaSetFactory = mediaSetFactory;
        }

        /// <summary>
        /// Creates an engine for placing pieces of text in a specific order. See class level description of <see cref="IDragToOrderFactory"/> for usage.
        /// </summary>
        /// <param name="stringOrderPairs">A list of elements to put in order. The ID of each item will be the index in which the component expects that element to be placed.</param>
        /// <param name="location">The location center location for the drag to order. Also accepts anchors</param>
        /// <param name="width">The width of the drag to order.</param>
        /// <param name="fontSize">The font size the elements should display with.  The element boxes' height will be defined by this font size.</param>
        /// <returns>An Task returning the drag to order, loaded from the DefaultMediaSet</returns>
        public virtual Task<IDragToOrder> Create(List<StringOrderPair> stringOrderPairs, Point location, double width, double fontSize = 24, FontFamily fontFamily = FontFamily.English)
        {
            // The cast is needed because a task of DragToOrder is not a task of IDragToOrder. The
            // lambda captures stringOrderPairs by reference, so changes the caller makes to the
            // list before the lookup completes are seen by the DragToOrder.
            return MediaSetFactory.LookupMedia(DefaultMediaSet, 1, true).ContinueWith(x => (IDragToOrder) new DragToOrder(GraphicFactory, RectangleFactory, TextFactory, stringOrderPairs, x.Result, location, width, "CorrectMark", "IncorrectMark", fontSize, fontFamily), TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Creates an engine for placing pieces of text in a specific order, using the specified media set. See class level description of <see cref="IDragToOrderFactory"/> for usage.
        /// </summary>
        /// <param name="mediaSet">A completed <see cref="IMediaSet"/> with background media and correct/incorrect mark media.</param>
        /// <param name="correctMarkName">The name of the media element to use for the correct mark within the provided media set</param>
        /// <param name="incorrectMarkName">The name of the media element to use for the incorrect mark within the provided media set</param>
        /// <param name="stringOrderPairs">A list of elements to put in order. The ID of each item will be the index in which the component expects that element to be placed.</param>
        /// <param name="location">The location center location for the drag to order</param>
        /// <param name="width">The width of each block.</param>
        /// <param name="fontSize">The font size the elements should display with.  The element boxes' height will be defined by this font size.</param>
        /// <returns>The drag to order</returns>
        public virtual IDragToOrder CreateWithMediaset(IMediaSet mediaSet, string correctMarkName, string incorrectMarkName, List<StringOrderPair> stringOrderPairs, Point location, double width, double fontSize = 24, FontFamily fontFamily = FontFamily.English)
        {
            // Empty mark names are rejected as well as null ones. A null mediaSet raises
            // ArgumentException here, not ArgumentNullException.
            if (mediaSet == null || string.IsNullOrEmpty(correctMarkName) || string.IsNullOrEmpty(incorrectMarkName))
            {
                throw new System.ArgumentException("The MediaSet and all media names must be non-null and non-empty");
            }
            return new DragToOrder(GraphicFactory, RectangleFactory, TextFactory, stringOrderPairs, mediaSet, location, width, correctMarkName, incorrectMarkName, fontSize, fontFamily);
        }
    }
}
