/*
 * Adapts a graphic into a book item: the constructor optionally attaches a highlight sprite as a
 * child of the graphic, then sizes and places the graphic by the default scale. Highlighting,
 * flashing and their state queries are all passed straight through to the wrapped graphic.
 */
using ValneRex.Components;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class GraphicBookItem : SpriteBookItem, IGraphicBookItem
    {
        public GraphicBookItem(IGraphic item, IGraphic pageItemHighlight = null, double defaultScale = 1, bool interactive = true)
            : base(item, defaultScale, interactive)
        {
            // With no highlight sprite, only the resize and placement below run.
            if (pageItemHighlight != null)
            {
                ((IGraphic)Item).HighlightSprite = pageItemHighlight;
                // Setting (0,0) before reparenting puts the highlight sprite at the origin of the
                // item it is attached to.
                pageItemHighlight.Location = new QuaviTix.Point(0, 0);
                pageItemHighlight.ChangeParentTo(Item, false );
            }

            // The location is derived from the initial location scaled by the same factor used to
            // resize, so position and size stay in proportion.
            Item.Resize(_defaultScale, true);
            Item.Location = InitialElementLocation.Scale(_defaultScale);
        }

        public IGraphic GraphicItem
        {
            // Returns null if Item is not an IGraphic, whereas the overrides below cast directly
            // and would throw InvalidCastException.
            get { return Item as IGraphic; }
        }

        public override void Highlight()
        {
            ((IGraphic)Item).Highlight();
        }

        public override void Unhighlight()
        {
            ((IGraphic)Item).Unhighlight();
        }

        public override void StartFlashing()
        {
            ((IGraphic)Item).StartFlashing();
        }

        public override void StopFlashing()
        {
            ((IGraphic)Item).StopFlashing();
        }

        public override bool IsFlashing
        {
            get { return ((IGraphic)Item).IsFlashing; }
        }

        public override bool IsHighlighted
        {
            get { return ((IGraphic)Item).IsHighlighted; }
        }
    }
}
