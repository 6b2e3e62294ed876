/*
 * Shared base for drag-and-drop options and targets. It makes the assessment item's container the
 * sprite that takes input, places it at Point.Origin and enables it. It also keeps the activity
 * timer factory for subclasses that schedule movement.
 */
using Assets.Source.Framework.Components.Implementation.CommonData;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.DragAndDropComponent
{
	public abstract class DragAndDropItem : AssessmentItem, IDragAndDropItem
	{
		/// <summary>
		/// Set once in the constructor; the option subclass creates its delay and movement timers
		/// from it.
		/// </summary>
		protected readonly IActivityTimerFactory _activityTimerFactory;

		protected DragAndDropItem(
			GameObjectBase gameObject, 
			IMediaSet mediaSet, 
			IAudioFactory audioFactory, 
			IRectangleFactory rectangleFactory, 
			IGraphicFactory graphicFactory, 
			IAnimationFactory animationFactory, 
			ITextFactory textFactory, 
			IDragAndDropItemData data, 
			ITextFormattingData textFormattingData, 
			ITextFormattingData additionalTextFormattingData,
			IActivityTimerFactory activityTimerFactory,
			ISprite parent = null) : 
			base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, parent)
		{
			// InputSprite refers to the same sprite as Container, so moving or enabling either one
			// affects the whole item.
			this.InputSprite = this.Container;
			this.InputSprite.Location = QuaviTix.Point.Origin;
			this.InputSprite.Enable();

			this._activityTimerFactory = activityTimerFactory;
		}

		#region Properties

		public ISprite InputSprite { get; set; }

		#endregion
	} 
}
