/*
 * Creates glossary components. The constructor keeps the game object, the audio manager and the
 * graphic, button, text, audio and rectangle factories. Each Create call combines them with the
 * caller's media set, location and parent sprite into a new GlossaryComponent.
 */
namespace Lanvania.Framework.Components.Factory
{
    using SelvoVel;
    using Lanvania.Framework.Components.Implementation;
    using ValneRex.Components;
    using ValneRex.Factory;
    using QuaviTix;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using ValneRex.Primitives;

    public class GlossaryComponentFactory : IGlossaryComponentFactory
    {
        #region Fields
        protected readonly GameObjectBase GameObjectBase;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IButtonFactory ButtonFactory;
        protected readonly ITextFactory TextFactory;
        protected readonly IAudioFactory AudioFactory;
        protected readonly IAudioManager AudioManager;
        protected readonly IRectangleFactory RectangleFactory;
        #endregion Fields

        /// <summary>
        /// Arguments are stored as given and shared by every component this factory creates.
        /// </summary>
        public GlossaryComponentFactory(
            GameObjectBase gameObject,
            IGraphicFactory graphicFactory,
            IButtonFactory buttonFactory,
            ITextFactory textFactory,
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IRectangleFactory rectangleFactory)
        {
            this.GameObjectBase = gameObject;
            this.GraphicFactory = graphicFactory;
            this.ButtonFactory = buttonFactory;
            this.TextFactory = textFactory;
            this.AudioFactory = audioFactory;
            this.AudioManager = audioManager;
            this.RectangleFactory = rectangleFactory;
        }
        
        /// <summary>
        /// Virtual so a subclass can return a different component. The media set goes between the
        /// audio manager and the rectangle factory, so the argument order follows
        /// GlossaryComponent's parameter list, not the order of this factory's fields.
        /// </summary>
        public virtual IGlossaryComponent Create(IMediaSet mediaSet, Point location, ISprite parent)
        {
            return new GlossaryComponent(
                this.GameObjectBase,
                this.GraphicFactory,
                this.ButtonFactory,
                this.TextFactory,
                this.AudioFactory,
                this.AudioManager,
                mediaSet,
                this.RectangleFactory,
                location,
                parent);
        }
    }
}
