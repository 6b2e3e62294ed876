/*
 * Produces the instruction components used by activity templates, with one method for each kind:
 * general, assessment, sentence builder, hidden objects and review. The constructor stores ten
 * dependencies. Each method passes them, with the caller's media set, instruction set and
 * percent-correct value, into a new component. The hidden-objects method first splits an optional
 * sprite-to-found map into two parallel sequences. CommonTemplateItemsFactoryForTest overrides the
 * four virtual methods to build ForTest variants and leaves the non-virtual review method as it
 * is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.Components.Implementation;
using SelvoVel;
using SelvoVel.ActivityTemplates;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using HiddenObjectsTemplate = SelvoVel.ActivityTemplates.HiddenObjectsTemplate;

namespace Assets.Source.Framework.Components.Factory
{
    public class CommonTemplateItemsFactory : ICommonTemplateItemsFactory
    {
        /// <summary>
        /// These fields are protected so the test subclass can pass the same dependencies to its
        /// ForTest components.
        /// </summary>
        protected readonly GameObjectBase GameObjectBase;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IVideoFactory VideoFactory;
        protected readonly IAudioFactory AudioFactory;
        protected readonly IAudioManager AudioManager;
        protected readonly IRectangleFactory RectangleFactory;
        protected readonly ITextFactory TextFactory;
        protected readonly IDateTime DateTime;
        protected readonly IAnimationFactory AnimationFactory;
        protected readonly IActivityTimerFactory ActivityTimerFactory;

        /// <summary>
        /// Stores dependencies only; no component is created until a Create method is called.
        /// </summary>
        public CommonTemplateItemsFactory(
            GameObjectBase gameObject,
            IGraphicFactory graphicFactory,
            IVideoFactory videoFactory,
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IRectangleFactory rectangleFactory,
            ITextFactory textFactory,
            IDateTime dateTime,
            IAnimationFactory animationFactory,
            IActivityTimerFactory activityTimerFactory)
        {
            GameObjectBase = gameObject;
            GraphicFactory = graphicFactory;
            VideoFactory = videoFactory;
            AudioFactory = audioFactory;
            AudioManager = audioManager;
            RectangleFactory = rectangleFactory;
            TextFactory = textFactory;
            DateTime = dateTime;
            AnimationFactory = animationFactory;
            ActivityTimerFactory = activityTimerFactory;
        }

        /// <summary>
        /// The component constructors take mediaSet fourth, after GameObjectBase, instructionSet
        /// and percentCorrect, whereas these factory methods take it first.
        /// </summary>
        public virtual ICommonTemplateItem CreateInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new InstructionComponent(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }

        public virtual ICommonTemplateItem CreateAssessmentInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new AssessmentInstructionComponent(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }

        public virtual ICommonTemplateItem CreateSentenceBuilderInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new SentenceBuilderInstructionComponent(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }

        /// <summary>
        /// reviewObjects maps each sprite to whether it was found; null stands for no review data.
        /// </summary>
        public virtual ICommonTemplateItem CreateHiddenObjectsInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect, Dictionary<ISprite, bool> reviewObjects = null)
        {
            IEnumerable<ISprite> hiddenObjects;
            IEnumerable<bool> hiddenObjectsFound;

            if (reviewObjects != null)
            {
                // Both sequences are projected from this one list, so the Nth sprite and the Nth
                // flag come from the same entry. For example, {A: true, B: false} yields sprites
                // [A, B] and flags [true, false]. The Select calls are lazy but read the copied
                // list, so later changes to the dictionary do not reach the component.
                var list = reviewObjects.ToList();
                hiddenObjects = list.Select(kv => kv.Key);
                hiddenObjectsFound = list.Select(kv => kv.Value);
            }
            else
            {
                // Empty arrays are used rather than null, so the component always receives
                // non-null sequences.
                hiddenObjects = new ISprite[] {};
                hiddenObjectsFound = new bool[] {};
            }

            // The two sequences go between DateTime and AnimationFactory, unlike the other
            // components, whose constructors end with DateTime, AnimationFactory and
            // ActivityTimerFactory.
            return new HiddenObjectsTemplate.HiddenObjectInstructionComponent(
                GameObjectBase, 
                instructionSet, 
                percentCorrect,
                mediaSet,
                GraphicFactory, 
                VideoFactory,
                AudioFactory, 
                AudioManager, 
                RectangleFactory, 
                TextFactory, 
                DateTime,
                hiddenObjects,
                hiddenObjectsFound,
                AnimationFactory,
                ActivityTimerFactory);
        }

        /// <summary>
        /// Not virtual, so CommonTemplateItemsFactoryForTest cannot override it and returns the
        /// ordinary ReviewInstructionComponent.
        /// </summary>
        public ICommonTemplateItem CreateReviewInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new ReviewInstructionComponent(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }
    }

    /// <summary>
    /// Each override keeps the base arguments and order and only swaps in the ForTest type, so a
    /// change to a base method's argument list must be repeated here.
    /// </summary>
    public class CommonTemplateItemsFactoryForTest : CommonTemplateItemsFactory
    {
        /// <summary>
        /// Forwards all ten dependencies unchanged to the base constructor.
        /// </summary>
        public CommonTemplateItemsFactoryForTest(
            GameObjectBase gameObject,
            IGraphicFactory graphicFactory,
            IVideoFactory videoFactory,
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IRectangleFactory rectangleFactory,
            ITextFactory textFactory,
            IDateTime dateTime,
            IAnimationFactory animationFactory,
            IActivityTimerFactory activityTimerFactory) : base(gameObject, graphicFactory, videoFactory, audioFactory, audioManager, rectangleFactory, textFactory, dateTime, animationFactory, activityTimerFactory)
        {
        }

        /// <summary>
        /// Same arguments as the base method, building InstructionComponentForTest instead.
        /// </summary>
        public override ICommonTemplateItem CreateInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new InstructionComponentForTest(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }

        public override ICommonTemplateItem CreateAssessmentInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new AssessmentInstructionComponentForTest(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }

        public override ICommonTemplateItem CreateSentenceBuilderInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect)
        {
            return new SentenceBuilderInstructionComponentForTest(
                GameObjectBase, instructionSet, percentCorrect, mediaSet, GraphicFactory, VideoFactory,
                AudioFactory, AudioManager, RectangleFactory, TextFactory, DateTime, AnimationFactory, ActivityTimerFactory);
        }

        /// <summary>
        /// Repeats the base splitting of reviewObjects into parallel sprite and found sequences;
        /// both copies must stay in step.
        /// </summary>
        public override ICommonTemplateItem CreateHiddenObjectsInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect, Dictionary<ISprite, bool> reviewObjects = null)
        {
            IEnumerable<ISprite> hiddenObjects;
            IEnumerable<bool> hiddenObjectsFound;

            if (reviewObjects != null)
            {
                var list = reviewObjects.ToList();
                hiddenObjects = list.Select(kv => kv.Key);
                hiddenObjectsFound = list.Select(kv => kv.Value);
            }
            else
            {
                hiddenObjects = new ISprite[] { };
                hiddenObjectsFound = new bool[] { };
            }

            // Takes the same argument order as the base hidden-objects component, including the
            // two sequences before AnimationFactory.
            return new HiddenObjectsTemplate.HiddenObjectInstructionComponentForTest(
                GameObjectBase,
                instructionSet,
                percentCorrect,
                mediaSet,
                GraphicFactory,
                VideoFactory,
                AudioFactory,
                AudioManager,
                RectangleFactory,
                TextFactory,
                DateTime,
                hiddenObjects,
                hiddenObjectsFound,
                AnimationFactory,
                ActivityTimerFactory);
        }
    }
}
