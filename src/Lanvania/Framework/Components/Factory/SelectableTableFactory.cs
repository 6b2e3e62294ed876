/*
 * Creates selectable tables in two ways. The first two Create overloads look up the
 * "Component_SelectableTable" media set and return a TaskWaitEvent that completes once the table
 * exists. The last two take a media set from the caller and return the table at once. Every
 * overload passes the same graphic, rectangle and text factories into the table, along with the
 * caller's layout values. The async overloads share a pattern: a completion source is created, the
 * media lookup is started, and a continuation builds the table and sets it as the source's result.
 */
using QuaviTix;
using QuaviTix.Tasks;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using System.Collections.Generic;

namespace Lanvania.Framework.Components.Factory
{
    public class SelectableTableFactory : ISelectableTableFactory
    {
        /// <summary>
        /// The media set name used by both async overloads. The overloads that take an IMediaSet do
        /// not use it.
        /// </summary>
        protected const string DefaultMediaSet = "Component_SelectableTable";

        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IMediaSetFactory MediaSetFactory;
        protected readonly ITextFactory TextFactory;
        protected readonly IRectangleFactory RectangleFactory;

        public SelectableTableFactory(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSetFactory mediaSetFactory)
        {
            GraphicFactory = graphicFactory;
            RectangleFactory = rectangleFactory;
            TextFactory = textFactory;
            MediaSetFactory = mediaSetFactory;
        }

        /// <summary>
        /// Default cell size is 150 by 65 with font size 24. These defaults are shared by every
        /// overload.
        /// </summary>
        public TaskWaitEvent<ISelectableTable> Create(Point location, List<string> rowLabels, List<string> columnLabels, double cellWidth = 150, double cellHeight = 65, double fontSize = 24)
        {
            var tcs = new TaskCompletionSource<ISelectableTable>();

            // The arguments 1 and true are passed to the lookup unchanged. The continuation is
            // registered with ExecuteSynchronously.
            MediaSetFactory.LookupMedia(DefaultMediaSet, 1, true).ContinueWith(
                x =>
                {
                    // Result rethrows the lookup's exception if the lookup faulted. In that case
                    // SetResult is not reached and tcs gets no result.
                    var mediaSet = x.Result;
                    tcs.SetResult(new SelectableTable(GraphicFactory, RectangleFactory, TextFactory, mediaSet, location, rowLabels, columnLabels, cellWidth, cellHeight, fontSize));
                }, TaskContinuationOptions.ExecuteSynchronously);

            // The caller waits on tcs.Task through this event and gets the table only after the
            // continuation has set it.
            return new TaskWaitEvent<ISelectableTable>(tcs.Task);
        }

        public TaskWaitEvent<ISelectableTable> Create(Point location, List<string> rowLabels, List<string> columnLabels, Color cellColor, Color cellHighlightColor, double cellWidth = 150, double cellHeight = 65, double fontSize = 24)
        {
            var tcs = new TaskCompletionSource<ISelectableTable>();

            // Same flow as the overload above, with the two cell colours also passed to the table.
            MediaSetFactory.LookupMedia(DefaultMediaSet, 1, true).ContinueWith(
                x =>
                {
                    var mediaSet = x.Result;
                    tcs.SetResult(new SelectableTable(GraphicFactory, RectangleFactory, TextFactory, mediaSet, location, rowLabels, columnLabels, cellColor, cellHighlightColor, cellWidth, cellHeight, fontSize));
                }, TaskContinuationOptions.ExecuteSynchronously);

            return new TaskWaitEvent<ISelectableTable>(tcs.Task);
        }

        /// <summary>
        /// No lookup happens here. The caller's media set is used directly, and the table is
        /// returned right away. The four graphic names default to null and are passed on as they
        /// are. Checkbox graphics default to size 20 and feedback marks to size 45.
        /// </summary>
        public ISelectableTable Create(IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, string checkbox = null, string checkboxSelected = null, string correctMark = null, string incorrectMark = null, double checkboxGraphicSize = 20, double feedbackGraphicSize = 45, double cellWidth = 150, double cellHeight = 65, double fontSize = 24)
        {
            return new SelectableTable(GraphicFactory, RectangleFactory, TextFactory, mediaSet, location, rowLabels, columnLabels, checkbox, checkboxSelected, correctMark, incorrectMark, checkboxGraphicSize, feedbackGraphicSize, cellWidth, cellHeight, fontSize);
        }

        public ISelectableTable Create(IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, Color cellColor, Color cellHighlightColor, string checkbox = null, string checkboxSelected = null, string correctMark = null, string incorrectMark = null, double checkboxGraphicSize = 20, double feedbackGraphicSize = 45, double cellWidth = 150, double cellHeight = 65, double fontSize = 24)
        {
            return new SelectableTable(GraphicFactory, RectangleFactory, TextFactory, mediaSet, location, rowLabels, columnLabels, cellColor, cellHighlightColor, checkbox, checkboxSelected, correctMark, incorrectMark, checkboxGraphicSize, feedbackGraphicSize, cellWidth, cellHeight, fontSize);
        }
    }
}
