/*
 * Base for book items backed by a sprite, where every size change is multiplied by a default scale
 * fixed at construction. Subclasses supply the highlight and flash behaviour, and Dispose disposes
 * the wrapped sprite.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public abstract class SpriteBookItem : BookItem, ISpriteBookItem
    {
        protected readonly double _defaultScale;

        public abstract bool IsFlashing { get; }
        public abstract bool IsHighlighted { get; }

        public abstract void Highlight();
        public abstract void Unhighlight();
        public abstract void StartFlashing();
        public abstract void StopFlashing();

        public SpriteBookItem(ISprite item, double defaultScale = 1, bool interactive = true) : base(item, interactive)
        {
            _defaultScale = defaultScale;
        }

        /// <summary>
        /// Runs once: after IsScaled is set, later calls return without change. With a default
        /// scale of 0.5 and a scalar of 2, the sprite is resized by 1.0 and moved to
        /// InitialElementLocation scaled by 1.0.
        /// </summary>
        public override void Scale(double scalar)
        {
            if (IsScaled)
            {
                return;
            }
            
            Item.Resize(scalar * _defaultScale, true);
            Item.Location = InitialElementLocation.Scale(scalar * _defaultScale);

            IsScaled = true;
        }

        /// <summary>
        /// Starts the resize and the move together over the same time and easing and returns both
        /// wait events; unlike Scale, it neither checks nor sets IsScaled.
        /// </summary>
        public override List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType)
        {
            return new List<WaitEvent>
            {
                Item.ResizeTo(scalar * _defaultScale, milliseconds, easeType, 0, true),
                Item.MoveTo(InitialElementLocation.Scale(scalar * _defaultScale), milliseconds, easeType, 0)
            };
        }

        public override void Dispose()
        {
            Item.Dispose();
        }
    }
}
