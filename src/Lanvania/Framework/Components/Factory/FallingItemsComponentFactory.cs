/*
 * Creates falling-items components in three forms that differ only in which foreground factory
 * reaches the FallingItemsComponent constructor: a graphic factory, a text factory, or none for
 * animation foregrounds. Every form also receives the timer, animation, random and rectangle
 * factories stored at construction. Each call returns a new component. A nested test factory
 * implements the same interface with the same fields and the same three methods, and builds the
 * same component type.
 */
namespace Lanvania.Framework.Components.Factory
{
    using Lanvania.Framework.Components.Implementation;
    using ValneRex.Components;
    using ValneRex.Primitives;
    using ValneRex.Factory;
    using ValneRex.Sprites;

    /// <summary>
    /// The fields below are protected, so a subclass can reach the stored factories to build its
    /// own variants.
    /// </summary>
    public class FallingItemsComponentFactory : IFallingItemsComponentFactory
    {
        #region Constants
		/// <summary>
		/// Media set name, available to subclasses as a protected constant.
		/// </summary>
		protected const string DefualtMediaSet = "VowelDrop";
		#endregion Constants

		#region Fields
		protected readonly IRectangleFactory RectFactory;
		protected readonly IGraphicFactory GraphicFactory;
		protected readonly ITextFactory TextFactory;
		protected readonly IAnimationFactory AnimationFactory;
		protected readonly IRandomFactory RandomFactory;
		protected readonly IActivityTimerFactory TimerFactory;
		protected readonly IMediaSetFactory MediaSetFactory;
		#endregion Fields

		/// <summary>
		/// The arguments are stored as given with no null checks, so a null factory reaches the
		/// component unchanged when a Create method runs.
		/// </summary>
		public FallingItemsComponentFactory(
			IRectangleFactory rectangleFactory,
            IGraphicFactory graphicFactory,
			ITextFactory textFactory,
			IAnimationFactory animationFactory,
			IButtonFactory buttonFactory,
			IMediaSetFactory mediaSetFactory,
			IRandomFactory randomFactory,
			IActivityTimerFactory timerFactory)
		{
            this.RectFactory = rectangleFactory;
            this.GraphicFactory = graphicFactory;
			this.TextFactory = textFactory;
			this.AnimationFactory = animationFactory;
			this.RandomFactory = randomFactory;
			this.TimerFactory = timerFactory;
			this.MediaSetFactory = mediaSetFactory;
		}

        /// <summary>
        /// Passes the graphic factory in fourth position; the text variant passes the text factory
        /// there, and the animation variant leaves it out and uses a four-argument form.
        /// </summary>
        public IFallingItemsComponent CreateWithGraphicForeground()
        {
            return new FallingItemsComponent(
                                                                this.TimerFactory,
                                                                this.AnimationFactory,
                                                                this.RandomFactory,
                                                                this.GraphicFactory,
                                                                this.RectFactory);
        }

        /// <summary>
        /// Same call as the graphic variant, with the text factory in the fourth slot.
        /// </summary>
        public IFallingItemsComponent CreateWithTextForeground()
        {
            return new FallingItemsComponent(
                                                                this.TimerFactory,
                                                                this.AnimationFactory,
                                                                this.RandomFactory,
                                                                this.TextFactory,
                                                                this.RectFactory);
        }

        /// <summary>
        /// No foreground factory is passed; the timer, animation, random and rectangle factories
        /// are all this variant receives.
        /// </summary>
        public IFallingItemsComponent CreateWithAnimationForeground()
        {
            return new FallingItemsComponent(
                                                                this.TimerFactory,
                                                                this.AnimationFactory,
                                                                this.RandomFactory,
                                                                this.RectFactory);
        }

		#region Test Factories
		/// <summary>
		/// Nested inside the outer factory but not derived from it, so it repeats the constant,
		/// fields and constructor; its three methods build exactly what the outer ones build.
		/// </summary>
		public class FallingItemsComponentForTestFactory : IFallingItemsComponentFactory
        {
            #region Constants
            protected const string DefualtMediaSet = "VowelDrop";
            #endregion Constants

            #region Fields
            protected readonly IRectangleFactory RectFactory;
            protected readonly IGraphicFactory GraphicFactory;
            protected readonly ITextFactory TextFactory;
            protected readonly IAnimationFactory AnimationFactory;
            protected readonly IRandomFactory RandomFactory;
            protected readonly IActivityTimerFactory TimerFactory;
            protected readonly IMediaSetFactory MediaSetFactory;
            #endregion Fields

            /// <summary>
            /// Takes the same parameters and stores them the same way as the outer constructor, so
            /// either factory can be built from one set of arguments.
            /// </summary>
            public FallingItemsComponentForTestFactory(
                IRectangleFactory rectangleFactory,
                IGraphicFactory graphicFactory,
                ITextFactory textFactory,
                IAnimationFactory animationFactory,
                IButtonFactory buttonFactory,
                IMediaSetFactory mediaSetFactory,
                IRandomFactory randomFactory,
                IActivityTimerFactory timerFactory)
            {
                this.RectFactory = rectangleFactory;
                this.GraphicFactory = graphicFactory;
                this.TextFactory = textFactory;
                this.AnimationFactory = animationFactory;
                this.RandomFactory = randomFactory;
                this.TimerFactory = timerFactory;
                this.MediaSetFactory = mediaSetFactory;
            }

            /// <summary>
            /// These three methods mirror the outer ones argument for argument, so a change to one
            /// set of calls has to be copied to the other for the test factory to keep producing
            /// matching components.
            /// </summary>
            public IFallingItemsComponent CreateWithGraphicForeground()
            {
                return new FallingItemsComponent(
                                                                    this.TimerFactory,
                                                                    this.AnimationFactory,
                                                                    this.RandomFactory,
                                                                    this.GraphicFactory,
                                                                    this.RectFactory);
            }

            public IFallingItemsComponent CreateWithTextForeground()
            {
                return new FallingItemsComponent(
                                                                    this.TimerFactory,
                                                                    this.AnimationFactory,
                                                                    this.RandomFactory,
                                                                    this.TextFactory,
                                                                    this.RectFactory);
            }

            public IFallingItemsComponent CreateWithAnimationForeground()
            {
                return new FallingItemsComponent(
                                                                    this.TimerFactory,
                                                                    this.AnimationFactory,
                                                                    this.RandomFactory,
                                                                    this.RectFactory);
            }
        }
        #endregion Test Factories
    }
}
