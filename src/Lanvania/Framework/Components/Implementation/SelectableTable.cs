/*
 * Builds and drives a table of label cells and toggleable checkbox cells on a single transparent
 * root rectangle. The constructor sizes the root from the label counts, creates every cell as the
 * root's child and then calls LayoutCells, which turns grid positions into offsets through
 * CellLocation. Selectable cells sit in one flat list in row-major order. EnableCell, DisableCell
 * and every answer list index them as row times column count plus column. ShowAnswerFeedback and
 * ShowCorrectAnswers both get their per-cell match from CheckAnswers before changing any cell.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// A grid of checkbox cells under a row of column labels and beside a column of row labels,
    /// all parented to one root rectangle at the table's location; the top-left corner stays empty.
    /// Cells are CellGap apart. The table shows at once, its selectable cells start disabled, and a
    /// press on an enabled cell toggles its checkbox.
    /// </summary>
    public class SelectableTable : ISelectableTable
    {
        /// <summary>
        /// Spacing between neighbouring cells and labels in both directions. The root size and
        /// CellLocation both use it, so changing it keeps the two in step.
        /// </summary>
        private const double CellGap = 3;
        /// <summary>
        /// Names of graphics in the media set, used through ?? whenever the caller passes null for
        /// the matching name.
        /// </summary>
        private const string DefaultCheckboxName = "mark_box";
        private const string DefaultCheckboxSelectedName = "mark_box_selected";
        private const string DefaultCorrectMarkName = "mark_correct";
        private const string DefaultIncorrectMarkName = "mark_incorrect";
        /// <summary>
        /// Sizes handed to every SelectableCell when one of the shorter constructors is used.
        /// </summary>
        private const double DefaultCheckboxGraphicSize = 20;
        private const double DefaultFeedbackGraphicSize = 45;

        /// <summary>
        /// Static readonly rather than const, because a Color is not a compile-time constant.
        /// </summary>
        private static readonly Color DefaultCellColor = Colors.LightGray;
        private static readonly Color DefaultCellHighlightColor = Colors.LightSlateGray;

        /// <summary>
        /// Transparent parent of every cell rectangle; showing, hiding and disposing the table all
        /// go through it.
        /// </summary>
        private readonly IRectangleSprite _root;
        private readonly Color _cellColor;
        private readonly Color _cellHighlightColor;

        /// <summary>
        /// Default colours, default graphic names (passed as null) and default graphic sizes.
        /// </summary>
        public SelectableTable(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, double cellWidth, double cellHeight, double fontSize)
            : this(graphicFactory, rectangleFactory, textFactory, mediaSet, location, rowLabels, columnLabels, DefaultCellColor, DefaultCellHighlightColor, null, null, null, null, DefaultCheckboxGraphicSize, DefaultFeedbackGraphicSize, cellWidth, cellHeight, fontSize)
        {
        }

        /// <summary>
        /// Caller's colours with the default graphics.
        /// </summary>
        public SelectableTable(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, Color cellColor, Color cellHighlightColor, double cellWidth, double cellHeight, double fontSize)
            : this(graphicFactory, rectangleFactory, textFactory, mediaSet, location, rowLabels, columnLabels, cellColor, cellHighlightColor, null, null, null, null, DefaultCheckboxGraphicSize, DefaultFeedbackGraphicSize, cellWidth, cellHeight, fontSize)
        {
        }

        /// <summary>
        /// Caller's graphics with the default colours.
        /// </summary>
        public SelectableTable(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, string checkbox, string checkboxSelected, string correctMark, string incorrectMark, double checkboxGraphicSize, double feedbackGraphicSize, double cellWidth, double cellHeight, double fontSize)
            : this(graphicFactory, rectangleFactory, textFactory, mediaSet, location, rowLabels, columnLabels, DefaultCellColor, DefaultCellHighlightColor, checkbox, checkboxSelected, correctMark, incorrectMark, checkboxGraphicSize, feedbackGraphicSize, cellWidth, cellHeight, fontSize)
        {
        }

        /// <summary>
        /// Graphic names left null take the default ones of the "Component_SelectableTable" media.
        /// </summary>
        public SelectableTable(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSet mediaSet, Point location, List<string> rowLabels, List<string> columnLabels, Color cellColor, Color cellHighlightColor, string checkbox, string checkboxSelected, string correctMark, string incorrectMark, double checkboxGraphicSize, double feedbackGraphicSize, double cellWidth, double cellHeight, double fontSize)
        {
            // The colours and cell size must be stored before any cell is made, because
            // CreateCellRectangle reads them.
            _cellColor = cellColor;
            _cellHighlightColor = cellHighlightColor;
            CellWidth = cellWidth;
            CellHeight = cellHeight;

            // The root must exist before the cells, which are created as its children.
            _root = rectangleFactory.Create();
            _root.SetColor(Colors.Transparent);
            _root.Location = location;

            RowLabels = new List<LabelCell>();
            ColumnLabels = new List<LabelCell>();
            SelectableCells = new List<SelectableCell>();

            // Labels keep the given order; LayoutCells puts column label k over grid column k + 1.
            foreach (var label in columnLabels)
            {
                ColumnLabels.Add(new LabelCell(CreateCellRectangle(rectangleFactory), textFactory.Create(label), fontSize));
            }

            foreach (var label in rowLabels)
            {
                RowLabels.Add(new LabelCell(CreateCellRectangle(rectangleFactory), textFactory.Create(label), fontSize));
            }

            // One selectable cell is made for each row-column pair, in row-major order. An empty
            // label list on either side gives no cells. For 2 rows and 3 columns this makes 6
            // cells, indices 0 to 5.
            for (int i = 0; i < rowLabels.Count * columnLabels.Count; i++)
            {
                var rect = CreateCellRectangle(rectangleFactory);
                // Only selectable cells get the highlight fill; label cells keep the plain cell
                // colour.
                rect.HighlightEffect = new FillEffect { FillColor = _cellHighlightColor };
                var cell = new SelectableCell(rect,
                    graphicFactory.Create(mediaSet, checkbox ?? DefaultCheckboxName),
                    graphicFactory.Create(mediaSet, checkboxSelected ?? DefaultCheckboxSelectedName),
                    graphicFactory.Create(mediaSet, correctMark ?? DefaultCorrectMarkName),
                    graphicFactory.Create(mediaSet, incorrectMark ?? DefaultIncorrectMarkName),
                    checkboxGraphicSize, feedbackGraphicSize);
                // Every cell shares OnCellPressed, which finds the pressed cell through the
                // sender.
                cell.CellPressed += OnCellPressed;
                // Cells cannot be pressed until EnableSelectableCells or EnableCell is called.
                cell.Disable();
                SelectableCells.Add(cell);
            }

            // One extra column and one extra row hold the labels, and n + 1 cells have n gaps
            // between them. For 3 columns of width 50: 4 × 53 − 3 = 209.
            _root.Width = (columnLabels.Count + 1) * (CellWidth + CellGap) - CellGap;
            _root.Height = (rowLabels.Count + 1) * (CellHeight + CellGap) - CellGap;
            LayoutCells();
        }

        public List<LabelCell> RowLabels { get; private set; }

        public List<LabelCell> ColumnLabels { get; private set; }

        /// <summary>
        /// Row-major, with ColumnLabels.Count cells per row.
        /// </summary>
        public List<SelectableCell> SelectableCells { get; private set; }

        public double CellWidth { get; private set; }

        public double CellHeight { get; private set; }

        /// <summary>
        /// Counts only the four graphics of each selectable cell; with no selectable cells, All
        /// returns true.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                return SelectableCells.All(c => c.Checkbox.IsDownloaded && c.CheckboxSelected.IsDownloaded
                                                && c.CorrectMark.IsDownloaded && c.IncorrectMark.IsDownloaded);
            }
        }

        /// <summary>
        /// Starts the download of every cell graphic and returns at once a DownloadWaitEvent built
        /// on this table; IsDownloaded tells when all those graphics have arrived.
        /// </summary>
        public DownloadWaitEvent Download()
        {
            foreach (var cell in SelectableCells)
            {
                cell.Checkbox.Download();
                cell.CheckboxSelected.Download();
                cell.CorrectMark.Download();
                cell.IncorrectMark.Download();
            }
            return new DownloadWaitEvent(this);
        }

        /// <summary>
        /// Column labels go along the top from the second column, row labels down the left from
        /// the second row, and the selectable cells fill the rest row by row.
        /// </summary>
        public void LayoutCells()
        {
            // Grid row 0 is the label row, so column labels start at grid column 1, which leaves
            // (0, 0) empty.
            for (int column = 0; column < ColumnLabels.Count; column++)
            {
                ColumnLabels[column].SetCellLocation(CellLocation(0, column + 1));
            }

            for (int row = 0; row < RowLabels.Count; row++)
            {
                RowLabels[row].SetCellLocation(CellLocation(row + 1, 0));
            }

            // Row and column come from the flat index. With 3 columns, cell 4 goes to grid row 4 /
            // 3 + 1 = 2 and column 4 % 3 + 1 = 2. There are no cells when ColumnLabels is empty,
            // so these divisions never run with zero.
            for (int i = 0; i < SelectableCells.Count; i++)
            {
                SelectableCells[i].SetCellLocation(CellLocation(i / ColumnLabels.Count + 1, i % ColumnLabels.Count + 1));
            }
        }

        public void EnableSelectableCells()
        {
            SelectableCells.ForEach(c => c.Enable());
        }

        /// <summary>
        /// row and columm count from 0 among the selectable cells only, labels excluded. With 3
        /// columns, row 1 and columm 2 reach cell 5.
        /// </summary>
        public void EnableCell(int row, int columm)
        {
            SelectableCells[row * ColumnLabels.Count + columm].Enable();
        }

        /// <summary>
        /// Same indexing as EnableCell.
        /// </summary>
        public void DisableCell(int row, int columm)
        {
            SelectableCells[row * ColumnLabels.Count + columm].Disable();
        }

        public void DisableSelectableCells()
        {
            SelectableCells.ForEach(c => c.Disable());
        }

        /// <summary>
        /// Each selected cell shows the correct mark when it should be checked and the incorrect
        /// mark when not; unselected cells show none.
        /// </summary>
        public List<bool> ShowAnswerFeedback(List<bool> shouldBeChecked)
        {
            // Results are taken before any cell changes. shouldBeChecked needs one entry for each
            // cell, in row-major order.
            var results = CheckAnswers(shouldBeChecked);
            for (int i = 0; i < SelectableCells.Count; i++)
            {
                var cell = SelectableCells[i];
                // An unselected cell loses any earlier mark, whatever the expected answer.
                if (!cell.IsSelected())
                {
                    cell.HideFeedback();
                }
                else if (shouldBeChecked[i])
                {
                    cell.ShowCorrectFeedback();
                }
                else
                {
                    cell.ShowIncorrectFeedback();
                }
            }
            return results;
        }

        /// <summary>
        /// Checks and highlights the cells that should be checked and clears the others, feedback
        /// hidden.
        /// </summary>
        public List<bool> ShowCorrectAnswers(List<bool> shouldBeChecked)
        {
            // Computed before the loop overwrites the selections, so the results describe the
            // student's own choices, not the answers shown afterwards.
            var results = CheckAnswers(shouldBeChecked);
            for (int i = 0; i < SelectableCells.Count; i++)
            {
                var cell = SelectableCells[i];
                // Hidden first so that no correct or incorrect mark stays over a cell whose
                // selection is about to change.
                cell.HideFeedback();
                if (shouldBeChecked[i])
                {
                    cell.Select();
                    cell.Highlight();
                }
                else
                {
                    cell.Unselect();
                    cell.Unhighlight();
                }
            }
            return results;
        }

        public void HideAnswerFeedback()
        {
            SelectableCells.ForEach(c => c.HideFeedback());
        }

        public void HideCorrectAnswers()
        {
            // Removes highlights only; the selections that ShowCorrectAnswers set stay in place.
            SelectableCells.ForEach(c => c.Unhighlight());
        }

        public void HideAllIncorrectFeedback()
        {
            // The filtered cells are copied to a list because ForEach belongs to List, and hiding
            // feedback changes what the filter tests.
            SelectableCells.Where(c => c.IsIncorrectGraphicVisible()).ToList().ForEach(c => c.HideFeedback());
        }

        public void HideAllCorrectFeedback()
        {
            SelectableCells.Where(c => c.IsCorrectGraphicVisible()).ToList().ForEach(c => c.HideFeedback());
        }

        public void HideTable()
        {
            // Only the root's flag changes; every cell is a child of the root.
            _root.Visible = false;
        }

        public void ShowTable()
        {
            _root.Visible = true;
        }

        public Color GetCellColor()
        {
            return _cellColor;
        }

        public Color GetCellHighlightColor()
        {
            return _cellHighlightColor;
        }

        /// <summary>
        /// Returns the root, the parent of every cell in the table.
        /// </summary>
        public ISprite GetRootSprite()
        {
            return _root;
        }

        public void Dispose()
        {
            // Each cell's handler is detached before the cell is disposed, so the cell's event no
            // longer refers to this table.
            foreach (var cell in SelectableCells)
            {
                cell.CellPressed -= OnCellPressed;
                cell.Dispose();
            }
            RowLabels.ForEach(c => c.Dispose());
            ColumnLabels.ForEach(c => c.Dispose());
            // The root is disposed last, after all of its child cells.
            _root.Dispose();
        }

        private IRectangleSprite CreateCellRectangle(IRectangleFactory rectangleFactory)
        {
            // Every cell starts at local (0, 0) under the root with the stored size; LayoutCells
            // moves it later.
            var rect = rectangleFactory.Create(new Rect(0, 0, CellWidth, CellHeight), _root);
            rect.SetColor(_cellColor);
            return rect;
        }

        private Point CellLocation(int row, int column)
        {
            // Offset within the root. With width 50, height 30 and the gap of 3, grid row 2 and
            // column 1 lands at (53, 66).
            return new Point(column * (CellWidth + CellGap), row * (CellHeight + CellGap));
        }

        /// <summary>
        /// True for each cell whose selection matches shouldBeChecked.
        /// </summary>
        private List<bool> CheckAnswers(List<bool> shouldBeChecked)
        {
            // Select's index overload pairs cell i with shouldBeChecked[i]. A shorter list throws,
            // and extra entries are ignored.
            return SelectableCells.Select((c, i) => c.IsSelected() == shouldBeChecked[i]).ToList();
        }

        /// <summary>
        /// Casts the sender back to the cell that raised the event, so one handler serves every
        /// cell.
        /// </summary>
        private void OnCellPressed(object sender, PressEventArgs args)
        {
            ((SelectableCell)sender).ToggleCheckbox();
        }
    }
}
