/*
 * Wraps a rectangle sprite as a book item whose highlight and flash operations pass straight to
 * the sprite. The constructor sizes and places the sprite at its default scale immediately.
 */
using ValneRex.Components;
using ValneRex.Sprites;


namespace Assets.Source.Framework.Components.Implementation
{
    public class RectangleBookItem : SpriteBookItem, IRectangleBookItem
    {
        public RectangleBookItem(IRectangleSprite item, double defaultScale = 1, bool interactive = true)
            : base(item, defaultScale, interactive)
        {
            // Applies _defaultScale right away without setting IsScaled, so a later Scale call
            // still multiplies its scalar by the default scale, measured from the initial
            // location.
            Item.Resize(_defaultScale, true);
            Item.Location = InitialElementLocation.Scale(_defaultScale);
        }

        public IRectangleSprite RectangleItem 
        {
            get
            {
                // Uses as, so it yields null instead of throwing if Item is not a rectangle
                // sprite, while the overrides below use a direct cast.
                return Item as IRectangleSprite;
            }
        }

        public override void Highlight()
        {
            ((IRectangleSprite)Item).Highlight();
        }

        public override void Unhighlight()
        {
            ((IRectangleSprite)Item).Unhighlight();
        }

        public override void StartFlashing()
        {
            ((IRectangleSprite)Item).StartFlashing();
        }

        public override void StopFlashing()
        {
            ((IRectangleSprite)Item).StopFlashing();
        }

        public override bool IsFlashing
        {
            get { return ((IRectangleSprite)Item).IsFlashing; }
        }

        public override bool IsHighlighted
        {
            get { return ((IRectangleSprite)Item).IsHighlighted; }
        }
    }
}
