/*
 * Builds drag-and-drop components through a subclass of DragAndDropComponentFactory. Its
 * constructor hands every dependency to the base, while Create is overridden to build the
 * component directly from inherited fields and the caller's target, option and skill data.
 */
using ValneRex.Primitives;
using SelvoVel;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Components.DragAndDropComponent;
using System.Collections.Generic;
using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.Factory.DragAndDropComponent
{
    /// <summary>
    /// Drag and drop component factory for test.
    /// </summary>
    public class DragAndDropComponentFactoryForTest : DragAndDropComponentFactory
    {
        /// <summary>
        /// Forwards all thirteen dependencies to the base constructor in the same order, adding no
        /// state of its own.
        /// </summary>
        public DragAndDropComponentFactoryForTest(GameObjectBase gameObject,  IAudioManager audioManager, IRandomFactory randomFactory, IMediaSet mediaSet, IDragAndDropItemFactory dragAndDropItemFactory, IResizableBoxFactory resizableBoxFactory, IButtonFactory buttonFactory, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, IActivityTimerFactory activityTimerFactory) : base(gameObject, audioManager, randomFactory, mediaSet, dragAndDropItemFactory, resizableBoxFactory, buttonFactory, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, activityTimerFactory)
        {
        }

		public override IDragAndDropComponent Create(List<IDragAndDropTargetData> targets, List<IDragAndDropOptionData> options, string skillName, IDragAndDropComponentData dragAndDropComponentData)
		{
			// The fully qualified name is needed because, inside this namespace, a bare
			// DragAndDropComponent would resolve to the enclosing namespace segment rather than
			// the class. The targets and options lists are passed on as given.
			return new Assets.Source.Framework.Components.Implementation.DragAndDropComponent.DragAndDropComponent(
				_gameObject,
				_mediaSet,
				_audioManager,
				_audioFactory,
				_randomFactory,
				_rectangleFactory,
				_buttonFactory,
				_dragAndDropItemFactory,
				_activityTimerFactory,
				targets, options, skillName, dragAndDropComponentData);
		}
    }
}
