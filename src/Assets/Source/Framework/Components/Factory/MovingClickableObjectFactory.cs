/*
 * Creates moving clickable objects. The constructor takes the shared services every object needs,
 * rejects a null for any of them, and keeps them. Create then combines those services with the
 * caller's settings for one object and passes everything to a new MovingClickableObject. Those
 * settings are whether the object is a correct target, its seed, media set, id, media names and
 * audio sequences.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using Assets.Source.Framework.Components.Implementation;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Factory
{
    public class MovingClickableObjectFactory : IMovingClickableObjectFactory
    {
        private readonly GameObjectBase _gameObject;
        private readonly ILogger _logger;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly IAudioManager _audioManager;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly ITextFactory _textFactory;
        private readonly ISequentialActionManagerFactory _sequentialActionManagerFactory;

        /// <summary>
        /// Each null check throws ArgumentNullException naming the parameter, so any factory that
        /// gets built holds eight non-null dependencies and Create never forwards a null service.
        /// </summary>
        public MovingClickableObjectFactory(
            GameObjectBase gameObject,
            ILogger logger,
            IRectangleFactory rectangleFactory,
            IGraphicFactory graphicFactory,
            IAnimationFactory animationFactory,
            ITextFactory textFactory,
            ISequentialActionManagerFactory sequentialActionManagerFactory,
            IAudioManager audioManager)
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException("gameObject");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (rectangleFactory == null)
            {
                throw new ArgumentNullException("rectangleFactory");
            }
            if (graphicFactory == null)
            {
                throw new ArgumentNullException("graphicFactory");
            }
            if (animationFactory == null)
            {
                throw new ArgumentNullException("animationFactory");
            }
            if (textFactory == null)
            {
                throw new ArgumentNullException("textFactory");
            }
            if (sequentialActionManagerFactory == null)
            {
                throw new ArgumentNullException("sequentialActionManagerFactory");
            }
            if (audioManager == null)
            {
                throw new ArgumentNullException("audioManager");
            }

            _gameObject = gameObject;
            _logger = logger;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
            _sequentialActionManagerFactory = sequentialActionManagerFactory;
            _audioManager = audioManager;
        }

        /// <summary>
        /// Only isCorrect, the seed, the media set and the id are required; the four media names
        /// and the audio sequences default to null, and isForegroundText defaults to true.
        /// </summary>
        public IMovingClickableObject Create(
            bool isCorrect,
            IMovingClickableObjectSeed movingClickableObjectSeed,
            IMediaSet mediaSet,
            string objectId, 
            string backgroundName=null,
            string animationName = null,
            string foregroundName = null,
            string foregroundHighlightName = null,
            bool isForegroundText = true,
            IList<AudioSequence> audioSequences= null)
        {
            // Arguments are positional, with the shared services and the caller's values
            // interleaved; the order must follow the MovingClickableObject constructor, where
            // several string parameters sit side by side and a swap among them would still
            // compile.
            return new MovingClickableObject(
                _gameObject, 
                _logger, 
                _audioManager, 
                isCorrect,
                movingClickableObjectSeed, 
                mediaSet, 
                _rectangleFactory,
                _graphicFactory,
                _animationFactory,
                _textFactory,
                _sequentialActionManagerFactory,
                objectId, 
                backgroundName,
                animationName,
                foregroundName,
                foregroundHighlightName, 
                isForegroundText,
                audioSequences);
        }
    }
}
