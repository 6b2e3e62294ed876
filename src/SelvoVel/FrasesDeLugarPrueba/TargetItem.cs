/*
 * Wraps one draggable target graphic together with its placed graphic, audio clips and press
 * rectangle, and tracks whether it has been placed or disabled. SetInitialLocation records the
 * home point that ReturnItemToInitialLoc animates back to. PutItemInPlace, Gray and Disable turn
 * dragging off; Ungray and Enable turn it back on. IsDisabled follows Dragging.IsEnabled.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.FrasesDeLugarPrueba
{
	public class TargetItem
	{
		/// <summary>
		/// Set only by SetInitialLocation, which must run before ReturnItemToInitialLoc.
		/// </summary>
		private Point _initialLocation;

		public IGraphic TargetGraphic;
		public IGraphic PlacedGraphic;
		public AudioSequence TimeOutAudio;
		public AudioSequence ReminderAudio;
		public IAudio IncorrectLocationAudio;
		public IAudio IncorrectItemAudio;
		public IAudio ForceCorrectAudio;
		public IRectangleSprite PressRect;
		public int Index { get; private set; }
		public int LocationIndex { get; set; }
		public string SkillName { get; private set; }
		public bool AlreadyPlaced { get; private set; }
		public bool IsDisabled { get; private set; }

		/// <summary>
		/// The reminder sequence is the fourth parameter but is assigned last; IsDisabled starts
		/// false without an explicit assignment.
		/// </summary>
		public TargetItem(IGraphic graphic, IRectangleSprite rect, AudioSequence timeOut, AudioSequence reminder, IAudio incorrectLoc, IAudio incorrectItem, IAudio forceCorrect, IGraphic placedGraphic, int order, string skill)
		{
			TargetGraphic = graphic;
			PressRect = rect;
			PlacedGraphic = placedGraphic;
			TimeOutAudio = timeOut;
			IncorrectLocationAudio = incorrectLoc;
			IncorrectItemAudio = incorrectItem;
			ForceCorrectAudio = forceCorrect;
			Index = order;
			AlreadyPlaced = false;
			SkillName = skill;
			ReminderAudio = reminder;
		}

		public void SetInitialLocation(Point iPoint)
		{
			_initialLocation = iPoint;
			TargetGraphic.Location = iPoint;
			TargetGraphic.Visible = false;
		}

		public WaitEvent ReturnItemToInitialLoc()
		{
			// The returned WaitEvent lets callers wait for the 500f linear move to finish.
			return TargetGraphic.MoveTo(_initialLocation, 500f, EaseType.Linear);
		}

		/// <summary>
		/// AlreadyPlaced is never reset in this class. Disabling here keeps a placed item from
		/// being dragged again.
		/// </summary>
		public void PutItemInPlace()
		{
			AlreadyPlaced = true;
			TargetGraphic.Visible = false;
			PlacedGraphic.Location = Point.Origin;
			Disable();
		}

		public bool IsCollidingWith(ISprite item)
		{
			return (TargetGraphic.IsCollidingWith(item));
		}

		public void MakeVisible()
		{
			PressRect.ChangeParentTo(TargetGraphic);
			// Offsets the rectangle from the graphic's centre. For example, a 100×60 graphic gives
			// (47, 27).
			PressRect.Location = new Point(TargetGraphic.Width/2 - 3, TargetGraphic.Height/2 - 3);

			TargetGraphic.Visible = true;
		}
		public void MakeInvisible()
		{
			TargetGraphic.Visible = false;
		}
		/// <summary>
		/// Graying also disables the item. Ungray enables it again, even if it has already been
		/// placed.
		/// </summary>
		public void Gray()
		{
			TargetGraphic.Gray();
			Disable();
		}
		public void Ungray()
		{
			TargetGraphic.Ungray();
			Enable();
		}
		public void Enable()
		{
			TargetGraphic.Enable();
			TargetGraphic.Dragging.IsEnabled = true;
			IsDisabled = false;
		}
		public void Disable()
		{
			TargetGraphic.Disable();
			TargetGraphic.Dragging.IsEnabled = false;
			IsDisabled = true;
		}
	}
}
