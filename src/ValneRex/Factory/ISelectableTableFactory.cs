/*
 * Creates tables of selectable cells at a location from row and column labels. The two overloads
 * without a media set return a TaskWaitEvent; the two with a media set return the table directly
 * and add names for checkbox and feedback graphics. Each of these pairs has a second form that
 * takes explicit cell and highlight colors.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Media;
using System.Collections.Generic;
using Color = QuaviTix.Color;

namespace ValneRex.Factory
{
    public interface ISelectableTableFactory
    {
        /// <summary>
        /// Every overload shares these defaults: cells are 150 by 65 and the font size is 24.
        /// </summary>
        TaskWaitEvent<ISelectableTable> Create(Point location, List<string> rowLabels, List<string> columnLabels, double cellWidth = 150, double cellHeight = 65, double fontSize = 24);
        TaskWaitEvent<ISelectableTable> Create(Point location, List<string> rowLabels, List<string> columnLabels, Color cellColor, Color cellHighlightColor, double cellWidth = 150, double cellHeight = 65, double fontSize = 24);
        /// <summary>
        /// The checkbox, selected, correct and incorrect graphic names default to null. Checkbox
        /// graphics default to size 20 and feedback graphics to size 45.
        /// </summary>
        ISelectableTable Create(IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, string checkbox = null, string checkboxSelected = null, string correctMark = null, string incorrectMark = null,
                                              double checkboxGraphicSize = 20, double feedbackGraphicSize = 45, double cellWidth = 150, double cellHeight = 65, double fontSize = 24);
        ISelectableTable Create(IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, Color cellColor, Color cellHighlightColor, string checkbox = null, string checkboxSelected = null, string correctMark = null, string incorrectMark = null,
                                              double checkboxGraphicSize = 20, double feedbackGraphicSize = 45, double cellWidth = 150, double cellHeight = 65, double fontSize = 24);
    }
}
