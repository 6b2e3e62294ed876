using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    /// <summary>
    /// A grid of selectable cells with row and column labels; answer lists passed in and returned
    /// are flat, row-major and sized rows times columns.
    /// </summary>
    public interface ISelectableTable:IDisposable, IDownloadable
    {
        /// <summary>
        /// Lay out the cells of the table.
        /// </summary>
        void LayoutCells();

        //////////////////////////////////////////////////////////////////////////////
        // Enable, Highlight
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Enable selectable cells.
        /// </summary>
        void EnableSelectableCells();

        /// <summary>
        /// Enable selectable cell as specified by data.
        /// </summary>
        void EnableCell(int row, int columm);

        /// <summary>
        /// Disable selectable cell as specified by data.
        /// </summary>
        void DisableCell(int row, int columm);

        /// <summary>
        /// Disable selectable cells.
        /// </summary>
        void DisableSelectableCells();

        //////////////////////////////////////////////////////////////////////////////
        // Answer Feedback
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Show feedback displaying whether answers are correct or incorrect:
        /// shouldBeChecked is a flat list of (row count * column count) answers, where
        /// true indicates that the answer was checked, and false indicates that it wasn't.
        /// </summary>
        /// Return a corresponding list of booleans indicating whether each answer was checked correctly or not.
        List<bool> ShowAnswerFeedback(List<bool> shouldBeChecked);

        /// <summary>
        /// Display the correct answers as specified by data.
        /// shouldBeChecked is a flat list of (row count * column count) answers, where
        /// true indicates that the answer should be checked, and false indicates that
        /// it should not be.
        /// </summary>
        /// Return a corresponding list of booleans indicating whether each answer was checked correctly or not.
        List<bool> ShowCorrectAnswers(List<bool> shouldBeChecked);

        /// <summary>
        /// Hide the feedback displaying whether answers are correct or incorrect.
        /// </summary>
        void HideAnswerFeedback();

        /// <summary>
        /// Hide the display of the correct answers.
        /// </summary>
        void HideCorrectAnswers();

        /// <summary>
        /// Hide all incorrect feedback.
        /// </summary>
        void HideAllIncorrectFeedback();

        /// <summary>
        /// Hide all correct feedback.
        /// </summary>
        void HideAllCorrectFeedback();
    
        //////////////////////////////////////////////////////////////////////////////
        // Hiding/Showing
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Hide the entire table.
        /// </summary>
        void HideTable();

        /// <summary>
        /// Show the entire table.
        /// </summary>
        void ShowTable();

        //////////////////////////////////////////////////////////////////////////////
        // Colors
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Return the usual cell color.
        /// </summary>
        /// Returns the usual cell color.
        QuaviTix.Color GetCellColor();

        /// <summary>
        /// Return the highlight cell color.
        /// </summary>
        /// Returns the highlight cell color.
        QuaviTix.Color GetCellHighlightColor();

        /// <summary>
        /// Return the root sprite.
        /// </summary>
        /// Returns the root sprite.
        ISprite GetRootSprite();

        /// <summary>
        /// Label cells for rows (top to bottom).
        /// </summary>
        List<LabelCell> RowLabels { get; }

        /// <summary>
        /// Label cells for columns (left to right).
        /// </summary>
        List<LabelCell> ColumnLabels { get; }

        /// <summary>
        /// Selectable cells in row-major order (i.e. for n rows and m columns
        /// a cell (row, column) is assumed to be in SelectableCells[row * m + column]).
        /// </summary>
        List<SelectableCell> SelectableCells { get; }

        /// <summary>
        /// Cell width.
        /// </summary>
        double CellWidth { get; }

        /// <summary>
        /// Cell height.
        /// </summary>
        double CellHeight { get; }
    }
}
