/*
 * Wraps a base Cell with four graphics (an unchecked box, a checked box, and correct and incorrect
 * marks) that are all parented to the same cell and stacked at its center. Selection state lives
 * in _selected. Select, Unselect and HideFeedback keep the checkbox graphics in step with it. The
 * two feedback methods override the visible graphics without changing the flag, so HideFeedback
 * can restore the view afterwards. Presses on the inner cell are re-raised as CellPressed, with
 * this SelectableCell as the sender.
 */
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

namespace ValneRex.Components
{
	public class SelectableCell : Cell
	{
		/// <summary>
		/// Changed only by Select and Unselect; the feedback methods leave it alone.
		/// </summary>
		private bool _selected;

		public IGraphic Checkbox { get; private set; }
		public IGraphic CheckboxSelected { get; private set; }
		public IGraphic CorrectMark { get; private set; }
		public IGraphic IncorrectMark { get; private set; }

		/// <summary>
		/// Kept protected so that subclasses can raise CellPressed directly; the event accessors
		/// only add and remove handlers on it.
		/// </summary>
		protected System.EventHandler<PressEventArgs> _cellPressed;

		public event System.EventHandler<PressEventArgs> CellPressed
		{
			add { this._cellPressed += value; }
			remove { this._cellPressed -= value; }
		}

		public SelectableCell(IRectangleSprite rect, IGraphic checkbox, IGraphic checkboxSelected, IGraphic correctMark, IGraphic incorrectMark, double checkboxGraphicSize, double feedbackGraphicSize)
			: base(rect)
		{
			Checkbox = checkbox;
			CheckboxSelected = checkboxSelected;
			CorrectMark = correctMark;
			IncorrectMark = incorrectMark;

			this.Checkbox.ChangeParentTo(this._cell);
			this.Checkbox.CenterRegPoint();
			this.Checkbox.Resize(checkboxGraphicSize, checkboxGraphicSize);
			this.Checkbox.Visible = true;

			this.CheckboxSelected.ChangeParentTo(this._cell);
			this.CheckboxSelected.CenterRegPoint();
			this.CheckboxSelected.Resize(checkboxGraphicSize, checkboxGraphicSize);
			this.CheckboxSelected.Visible = false;

			this.CorrectMark.ChangeParentTo(this._cell);
			this.CorrectMark.CenterRegPoint();
			this.CorrectMark.Resize(feedbackGraphicSize, feedbackGraphicSize);
			this.CorrectMark.Visible = false;

			this.IncorrectMark.ChangeParentTo(this._cell);
			this.IncorrectMark.CenterRegPoint();
			this.IncorrectMark.Resize(feedbackGraphicSize, feedbackGraphicSize);
			this.IncorrectMark.Visible = false;

			// Forwards every press of the inner cell with a new PressEventArgs, so handlers see
			// this object as the sender rather than the inner cell.
			this._cell.Pressed += (sender, args) =>
			{
				this._cellPressed.RaiseEvent(this, new PressEventArgs());
			};
		}

		/// <summary>
		/// Hides the base method rather than overriding it, so a caller holding a Cell reference
		/// skips the recentering. All four graphics get the same point, half the cell's width and
		/// height. For example, a 200x80 cell puts them at (100, 40).
		/// </summary>
		public void SetCellLocation(Point location)
		{
			base.SetCellLocation(location);

			this.Checkbox.Location = new Point(
				this._cell.Width / 2,
				this._cell.Height / 2);
			this.CheckboxSelected.Location = this.Checkbox.Location;
			this.CorrectMark.Location = this.Checkbox.Location;
			this.IncorrectMark.Location = this.Checkbox.Location;
		}

		/// <summary>
		/// Chooses by which graphic is visible rather than by _selected. While feedback is shown,
		/// Checkbox is visible, so a toggle then selects.
		/// </summary>
		public void ToggleCheckbox()
		{
			if (this.Checkbox.Visible)
			{
				this.Select();
			}
			else
			{
				this.Unselect();
			}
		}

		/// <summary>
		/// Shows the unchecked box beside the mark whatever _selected holds; HideFeedback uses the
		/// unchanged flag to bring back the real state.
		/// </summary>
		public void ShowCorrectFeedback()
		{
			this.IncorrectMark.Visible = false;
			this.CorrectMark.Visible = true;

			this.Checkbox.Visible = true;
			this.CheckboxSelected.Visible = false;
		}

		public void ShowIncorrectFeedback()
		{
			this.CorrectMark.Visible = false;
			this.IncorrectMark.Visible = true;

			this.Checkbox.Visible = true;
			this.CheckboxSelected.Visible = false;
		}

		/// <summary>
		/// Restores exactly one checkbox graphic from _selected and clears both marks.
		/// </summary>
		public void HideFeedback()
		{
			this.CorrectMark.Visible = false;
			this.IncorrectMark.Visible = false;

			this.Checkbox.Visible = !this._selected;
			this.CheckboxSelected.Visible = this._selected;
		}

		public bool IsSelected()
		{
			return this._selected;
		}

		/// <summary>
		/// The chained assignment sets the flag and the checked graphic's visibility to the same
		/// value, so the two cannot drift apart.
		/// </summary>
		public void Select()
		{
			this.Checkbox.Visible = false;
			this.CheckboxSelected.Visible = this._selected = true;
		}

		public void Unselect()
		{
			this.Checkbox.Visible = true;
			this.CheckboxSelected.Visible = this._selected = false;
		}

		public void Highlight()
		{
			this._cell.Highlight();
		}

		public void Unhighlight()
		{
			this._cell.Unhighlight();
		}

		/// <summary>
		/// Only the checked graphic is ever grayed or ungrayed; the unchecked box keeps its look.
		/// </summary>
		public void Enable(bool lightenCheckbox = false)
		{
			this._cell.Enable();
			
			if(lightenCheckbox)
				this.CheckboxSelected.Ungray();
		}

		public void Disable(bool darkenCheckbox = false)
		{
			this._cell.Disable();

			if(darkenCheckbox)
				this.CheckboxSelected.Gray();
		}

		public void LightenCheckbox()
		{
			this.CheckboxSelected.Ungray();
		}

		public void DarkenCheckbox()
		{
			this.CheckboxSelected.Gray();
		}

		public void ResizeCheckboxGraphic(double width, double height)
		{
			this.Checkbox.Resize(width, height);
		}

		public void ResizeSelectedCheckboxGraphic(double width, double height)
		{
			this.CheckboxSelected.Resize(width, height);
		}

		public void ResizeCorrectMarkGraphic(double width, double height)
		{
			this.CorrectMark.Resize(width, height);
		}

		public void ResizeIncorrectMarkGraphic(double width, double height)
		{
			this.IncorrectMark.Resize(width, height);
		}

		public bool IsEnabled()
		{
			return this._cell.IsEnabled;
		}

		public bool IsCorrectGraphicVisible()
		{
			return this.CorrectMark.Visible;
		}

		public bool IsIncorrectGraphicVisible()
		{
			return this.IncorrectMark.Visible;
		}

		public bool IsHighlighted()
		{
			return this._cell.IsHighlighted;
		}

		/// <summary>
		/// Declared with new, so it runs only through a SelectableCell-typed reference. It disposes
		/// the child graphics before the base cell.
		/// </summary>
		public new void Dispose()
		{
			this.Checkbox.Dispose();
			this.CheckboxSelected.Dispose();
			this.CorrectMark.Dispose();
			this.IncorrectMark.Dispose();
			base.Dispose();
		}
	}
}
