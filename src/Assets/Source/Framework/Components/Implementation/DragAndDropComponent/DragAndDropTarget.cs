/*
 * A drop target that records which assessment items were dropped on it and where they were
 * stacked. AddDroppedOption registers an item and returns DroppedOptionLocation.
 * StackOptionsOnTarget turns that point into a stacked position and records it.
 * RemoveDroppedOption drops an item and reassigns the recorded positions to the remaining items by
 * index.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.DragAndDropComponent
{
	public class DragAndDropTarget : DragAndDropItem, IDragAndDropTarget
	{
		private List<IAssessmentItem> _droppedOptions;
		private List<Point> _optionLocationsOnTarget;

		public DragAndDropTarget(
			GameObjectBase gameObject, 
			IMediaSet mediaSet, 
			IAudioFactory audioFactory, 
			IRectangleFactory rectangleFactory, 
			IGraphicFactory graphicFactory, 
			IAnimationFactory animationFactory, 
			ITextFactory textFactory, 
			IDragAndDropTargetData data, 
			ITextFormattingData textFormattingData,
			ITextFormattingData additionalTextFormattingData,
			IActivityTimerFactory activityTimerFactory,
			ISprite parent = null) : 
				base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, activityTimerFactory, parent)
		{
			this.TargetSprite = this.InputSprite;
			this._droppedOptions = new List<IAssessmentItem>();
			this._optionLocationsOnTarget = new List<Point>();

			this.DroppedOptionLocation = data.DroppedOptionLocation;
		}

		#region Properties

		public ISprite TargetSprite { get; set; }
		public Point DroppedOptionLocation { get; set; }

		#endregion

		#region public methods

		public Point AddDroppedOption(IAssessmentItem item)
		{
			// A duplicate drop is not added again but still gets the same location.
			if (this._droppedOptions.Contains(item))
			{
				return this.DroppedOptionLocation;
			}

			var point = this.DroppedOptionLocation;
			this._droppedOptions.Add(item);

			return point;
		}
		public void RemoveDroppedOption(IAssessmentItem item)
		{
			if (!this._droppedOptions.Contains(item))
			{
				return;
			}

			this._droppedOptions.Remove(item);
			this.RepositionOptionsOnTarget();
		}
		
		public Point StackOptionsOnTarget(Point point, IAssessmentItem item)
		{
			// The point is offset by one item height per earlier drop, so call this after
			// AddDroppedOption. For example, a third item with Height 40 lands 80 below the point.
			point.Y += item.Height * (this._droppedOptions.Count - 1);
			this._optionLocationsOnTarget.Add(point);

			return point;
		}

		#endregion // public methods

		#region private methods

		private void RepositionOptionsOnTarget()
		{
			// Recorded locations are never removed, so the remaining items take the first points
			// in order and close the gap. Items at Y, Y+h and Y+2h with the first one removed move
			// to Y and Y+h.
			if (this._optionLocationsOnTarget.Count > 0)
			{
				for (var x = 0; x < this._droppedOptions.Count; x++)
				{
					this._droppedOptions[x].Location = this._optionLocationsOnTarget[x];
				}
			}
		}

		#endregion // private methods
	}
}
