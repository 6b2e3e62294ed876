/*
 * Creates sentence builder components from segment data, a skill name and component data. It
 * combines these with services captured once in the constructor. The fields are protected and
 * Create is virtual, so a subclass can build a different component from the same services.
 */
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation.SentenceBuilder;
using SelvoVel;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Factory;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderComponentFactory : ISentenceBuilderComponentFactory
    {
        protected readonly GameObjectBase _gameObject;
        protected readonly ILogger _logger;
        protected readonly IMediaSet _mediaSet;
        protected readonly IAudioManager _audioManager;

        protected readonly IRectangleFactory _rectangleFactory;
        protected readonly IAudioFactory _audioFactory;
        protected readonly IButtonFactory _buttonFactory;
        protected readonly IRandomFactory _randomFactory;
        protected readonly ITextFactory _textFactory;
        protected readonly IActivityTimerFactory _activityTimerFactory;
        protected readonly ISentenceBuilderItemFactory _sentenceBuilderItemFactory;
        
        /// <summary>
        /// No argument is checked for null. The values are stored as given and reused by every call
        /// to Create.
        /// </summary>
        public SentenceBuilderComponentFactory(GameObjectBase gameObject, ILogger logger, IAudioManager audioManager, IRandomFactory randomFactory, IMediaSet mediaSet, IButtonFactory buttonFactory, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IActivityTimerFactory activityTimerFactory, ISentenceBuilderItemFactory sentenceBuilderItemFactory)
        {
            _gameObject = gameObject;
            _logger = logger;
            _audioManager = audioManager;
            _mediaSet = mediaSet;
            _rectangleFactory = rectangleFactory;
            _audioFactory = audioFactory;
            _buttonFactory = buttonFactory;
            _randomFactory = randomFactory;
            _textFactory = textFactory;
            _activityTimerFactory = activityTimerFactory;
            _sentenceBuilderItemFactory = sentenceBuilderItemFactory;
        }

        /// <summary>
        /// The segment list and component data are typically produced by
        /// SentenceBuilderComponentDataFactory.CreateSegmentData and Create. Each call makes a new
        /// component.
        /// </summary>
        public virtual ISentenceBuilderComponent Create(List<ISentenceBuilderSegmentData> sentenceBuilderSegments, string skillName, ISentenceBuilderComponentData sentenceBuilderComponentData)
        {
            
            // The full type name is written out because, inside this namespace, the bare name
            // SentenceBuilderComponent resolves to the enclosing namespace rather than the class.
            // The argument order here differs from the constructor's parameter order.
            return new Assets.Source.Framework.Components.Implementation.SentenceBuilder.SentenceBuilderComponent(_gameObject, _logger, _mediaSet, _audioManager, _rectangleFactory, _textFactory, _buttonFactory, _randomFactory, skillName, _sentenceBuilderItemFactory, sentenceBuilderSegments, sentenceBuilderComponentData);
        }
    }
}
