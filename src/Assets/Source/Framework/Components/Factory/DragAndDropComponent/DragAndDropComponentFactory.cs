/*
 * Builds drag-and-drop components from services held in protected fields. The constructor takes
 * thirteen services and stores them. Create then passes nine of them, along with the caller's
 * targets, options, skill name and component data, to a new DragAndDropComponent. Nothing changes
 * after construction, so one factory can serve any number of Create calls in any order. Because
 * Create is virtual and the fields are protected, a subclass can build a different component and
 * use services this version does not pass on.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Media;
using ValneRex.Primitives;

namespace Assets.Source.Framework.Components.Factory.DragAndDropComponent
{
    /// <summary>
    /// Holds the shared dependencies and passes them to every component it builds. Each Create call
    /// returns a new component, and the factory keeps no reference to it.
    /// </summary>
    public class DragAndDropComponentFactory : IDragAndDropComponentFactory
    {
        /// <summary>
        /// These fields are readonly and set only in the constructor, so every component built by
        /// this instance shares the same service objects.
        /// </summary>
        protected readonly GameObjectBase _gameObject;
        protected readonly IAudioManager _audioManager;
        protected readonly IRandomFactory _randomFactory;
        protected readonly IMediaSet _mediaSet;
        protected readonly IDragAndDropItemFactory _dragAndDropItemFactory;
        protected readonly IResizableBoxFactory _resizableBoxFactory;
        protected readonly IAudioFactory _audioFactory;
        protected readonly IButtonFactory _buttonFactory;
        protected readonly IRectangleFactory _rectangleFactory;
        protected readonly IGraphicFactory _graphicFactory;
        protected readonly IAnimationFactory _animationFactory;
        protected readonly ITextFactory _textFactory;
        protected readonly IActivityTimerFactory _activityTimerFactory;
        protected readonly string _skillName;

        /// <summary>
        /// The parameters are positional, and buttonFactory comes before audioFactory, unlike the
        /// field order above. Callers must follow this signature, not the field list.
        /// </summary>
        public DragAndDropComponentFactory(GameObjectBase gameObject, IAudioManager audioManager, IRandomFactory randomFactory, IMediaSet mediaSet, IDragAndDropItemFactory dragAndDropItemFactory, IResizableBoxFactory resizableBoxFactory,
             IButtonFactory buttonFactory, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, IActivityTimerFactory activityTimerFactory)
        {
            // All checks run before any field is assigned. The first null found throws
            // ArgumentNullException naming that parameter, and no factory is returned.
            if (gameObject == null) { throw new ArgumentNullException("gameObject"); }
            if (audioManager == null) { throw new ArgumentNullException("audioManager"); }
            if (randomFactory == null) { throw new ArgumentNullException("randomFactory"); }
            if (mediaSet == null) { throw new ArgumentNullException("mediaSet"); }
            if (dragAndDropItemFactory == null) { throw new ArgumentNullException("dragAndDropItemFactory"); }
            if (resizableBoxFactory == null) { throw new ArgumentNullException("resizableBoxFactory"); }
            if (audioFactory == null) { throw new ArgumentNullException("audioFactory"); }
            if (rectangleFactory == null) { throw new ArgumentNullException("rectangleFactory"); }
            if (graphicFactory == null) { throw new ArgumentNullException("graphicFactory"); }
            if (animationFactory == null) { throw new ArgumentNullException("animationFactory"); }
            if (textFactory == null) { throw new ArgumentNullException("textFactory"); }
            if (activityTimerFactory == null) { throw new ArgumentNullException("activityTimerFactory"); }
			
            // Each argument goes to the field of the same purpose. Because many are interface
            // types with similar names, a swapped pair here would compile but hand the wrong
            // service to every component.
            _gameObject = gameObject;
            _audioManager = audioManager;
            _randomFactory = randomFactory;
            _mediaSet = mediaSet;
            _dragAndDropItemFactory = dragAndDropItemFactory;
            _resizableBoxFactory = resizableBoxFactory;
            _buttonFactory = buttonFactory;
            _audioFactory = audioFactory;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
            _activityTimerFactory = activityTimerFactory;
        }

        /// <summary>
        /// Create drag and drop component.
        /// </summary>
        /// <param name="targets">List of targets that compose the drag and drop exercise.</param>
        /// <param name="options">List of options that compose the drag and drop exercise.</param>
        /// <param name="skillName">The name of the skill, e.g. Spelling.</param>
        /// <param name="dragAndDropComponentData">The DragAndDrop Component options data.</param>
        /// <returns>A DragAndDrop component.</returns>
        public virtual IDragAndDropComponent Create(List<IDragAndDropTargetData> targets, List<IDragAndDropOptionData> options, string skillName, IDragAndDropComponentData dragAndDropComponentData)
        {
            // The component constructor is positional and takes mediaSet before audioManager, so
            // this argument order must track that signature. This method does not check or copy
            // targets, options, skillName or the data; they go through exactly as the caller gave
            // them.
            return new Implementation.DragAndDropComponent.DragAndDropComponent(_gameObject, _mediaSet, _audioManager, _audioFactory, _randomFactory, _rectangleFactory, _buttonFactory, _dragAndDropItemFactory, _activityTimerFactory, targets, options, skillName, dragAndDropComponentData);
        }
    }
}
