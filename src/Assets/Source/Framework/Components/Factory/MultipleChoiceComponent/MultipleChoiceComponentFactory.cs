/*
 * Builds multiple-choice components from a fixed set of services that it receives once and shares
 * with every component it creates. The constructor rejects any null dependency, so every component
 * receives a complete set of services. Create then combines those shared services with the
 * per-call question, answers, skill name, layout data and optional parent sprite, and hands them
 * all to the MultipleChoiceComponent constructor. The fields are protected and Create is virtual,
 * so a subclass can substitute its own component while reusing the same dependencies.
 */
using System;
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation.MultipleChoiceComponent;
using SelvoVel;
using ValneRex.Components.CommonData;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory.MultipleChoiceComponent
{
    public class MultipleChoiceComponentFactory : IMultipleChoiceComponentFactory
    {
        /// <summary>
        /// All fourteen services are stored readonly and passed unchanged into each component, so
        /// every component from one factory shares the same instances.
        /// </summary>
        protected readonly GameObjectBase GameObject;
        protected readonly ILogger Logger;
        protected readonly IMediaSet MediaSet;
        protected readonly IAudioManager AudioManager;
        protected readonly IMultipleChoiceItemFactory MultipleChoiceItemFactory;
        protected readonly IResizableBoxFactory ResizableBoxFactory;
        protected readonly IAudioFactory AudioFactory;
        protected readonly IRectangleFactory RectangleFactory;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IAnimationFactory AnimationFactory;
        protected readonly ITextFactory TextFactory;
        protected readonly IMediaSetFactory MediaSetFactory;
        protected readonly IButtonFactory ButtonFactory;
        protected readonly IRandomFactory RandomFactory;

        public MultipleChoiceComponentFactory(
            GameObjectBase gameObject,
            ILogger logger,
            IMediaSet mediaSet,
            IAudioManager audioManager,
            IMultipleChoiceItemFactory multipleChoiceItemFactory,
            IResizableBoxFactory resizableBoxFactory,
            IAudioFactory audioFactory,
            IRectangleFactory rectangleFactory,
            IGraphicFactory graphicFactory,
            IAnimationFactory animationFactory,
            ITextFactory textFactory,
            IMediaSetFactory mediaSetFactory,
            IButtonFactory buttonFactory,
            IRandomFactory randomFactory)
        {
            // Each dependency is checked separately so the exception names the exact parameter
            // that was null.
            if (gameObject == null)
                throw new ArgumentNullException("gameObject");

            if (logger == null)
                throw new ArgumentNullException("logger");

            if (mediaSet == null)
                throw new ArgumentNullException("mediaSet");

            if (audioManager == null)
                throw new ArgumentNullException("audioManager");

            if (multipleChoiceItemFactory == null)
                throw new ArgumentNullException("multipleChoiceItemFactory");

            if (resizableBoxFactory == null)
                throw new ArgumentNullException("resizableBoxFactory");

            if (audioFactory == null)
                throw new ArgumentNullException("audioFactory");

            if (rectangleFactory == null)
                throw new ArgumentNullException("rectangleFactory");

            if (graphicFactory == null)
                throw new ArgumentNullException("graphicFactory");

            if (animationFactory == null)
                throw new ArgumentNullException("animationFactory");

            if (textFactory == null)
                throw new ArgumentNullException("textFactory");

            if (mediaSetFactory == null)
                throw new ArgumentNullException("mediaSetFactory");

            if (buttonFactory == null)
                throw new ArgumentNullException("buttonFactory");

            if (randomFactory == null)
                throw new ArgumentNullException("randomFactory");

            GameObject = gameObject;
            Logger = logger;
            MediaSet = mediaSet;
            AudioManager = audioManager;
            MultipleChoiceItemFactory = multipleChoiceItemFactory;
            ResizableBoxFactory = resizableBoxFactory;
            AudioFactory = audioFactory;
            RectangleFactory = rectangleFactory;
            GraphicFactory = graphicFactory;
            AnimationFactory = animationFactory;
            TextFactory = textFactory;
            MediaSetFactory = mediaSetFactory;
            ButtonFactory = buttonFactory;
            RandomFactory = randomFactory;
        }

        /// <summary>
        /// parent defaults to null and is passed straight through. The factory keeps no state per
        /// call, so each call builds a new, independent component.
        /// </summary>
        public virtual IMultipleChoiceComponent Create(
            IQuestionData questionData,
            IList<IAnswerData> answerDatas,
            string skillName,
            IMultipleChoiceComponentData multipleChoiceComponentData,
            ISprite parent = null)
        {
            // Fully qualified because, inside this namespace, the bare name
            // MultipleChoiceComponent resolves to the sibling namespace
            // Assets.Source.Framework.Components.Factory.MultipleChoiceComponent rather than the
            // class. The constructor expects the component data first, then question, skill name,
            // answers and parent, which differs from the parameter order of Create, so take care
            // when reordering.
            return new Assets.Source.Framework.Components.Implementation.MultipleChoiceComponent.MultipleChoiceComponent(
                GameObject,
                Logger,
                MediaSet,
                AudioManager, 
                MultipleChoiceItemFactory,
                ResizableBoxFactory,
                AudioFactory,
                RectangleFactory,
                GraphicFactory,
                AnimationFactory,
                TextFactory,
                MediaSetFactory,
                ButtonFactory,
                RandomFactory,
                multipleChoiceComponentData,
                questionData,
                skillName,
                answerDatas,
                parent);
        }
    }
}
