/*
 * Builds multiple-choice components for tests by taking its services at construction and combining
 * them with per-question data on each Create call. The constructor passes all fourteen services to
 * the base factory. Create reads them back through inherited properties and hands them, with the
 * question, answers, skill name, component data and optional parent sprite, to a new
 * MultipleChoiceComponent.
 */
namespace Assets.Source.Framework.Components.Factory.MultipleChoiceComponent
{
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

    public class MultipleChoiceComponentFactoryForTest : MultipleChoiceComponentFactory
    {
        /// <summary>
        /// Adds no state of its own. Each service goes straight to the base constructor in the same
        /// order, so this list must be kept in step with the base signature.
        /// </summary>
        public MultipleChoiceComponentFactoryForTest(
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
            IRandomFactory randomFactory
        )
            : base(
                gameObject,
                logger,
                mediaSet,
                audioManager,
                multipleChoiceItemFactory,
                resizableBoxFactory,
                audioFactory,
                rectangleFactory,
                graphicFactory,
                animationFactory,
                textFactory,
                mediaSetFactory,
                buttonFactory,
                randomFactory
              )
        {
        }

        /// <summary>
        /// Overrides the base Create and returns a fresh component on every call. When no parent
        /// sprite is given, parent stays null and is passed through unchanged.
        /// </summary>
        public override IMultipleChoiceComponent Create(
            IQuestionData questionData,
            IList<IAnswerData> answerDatas,
            string skillName,
            IMultipleChoiceComponentData multipleChoiceComponentData,
            ISprite parent = null
        )
        {
            // The arguments follow the component constructor's order, not Create's. The shared
            // services come first, then the component data, question, skill name and answers. When
            // editing either signature, match the arguments by position to the constructor.
            return new MultipleChoiceComponent(
                this.GameObject,
                this.Logger,
                this.MediaSet,
                this.AudioManager,
                this.MultipleChoiceItemFactory,
                this.ResizableBoxFactory,
                this.AudioFactory,
                this.RectangleFactory,
                this.GraphicFactory,
                this.AnimationFactory,
                this.TextFactory,
                this.MediaSetFactory,
                this.ButtonFactory,
                this.RandomFactory,
                multipleChoiceComponentData,
                questionData,
                skillName,
                answerDatas,
                parent
            );
        }
    }
}
