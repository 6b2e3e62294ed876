/*
 * Wraps a text element as a book item, scaling it through the text's own Scale property instead of
 * resizing, with no default scale applied.
 */
using System.Collections.Generic;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class TextBookItem : BookItem, ITextBookItem
    {
        public TextBookItem(IText item, bool interactive = true) : base(item, interactive)
        {
        }

        /// <summary>
        /// Runs once per item; the location is the initial location scaled by the same scalar, so
        /// text size and position stay in step.
        /// </summary>
        public override void Scale(double scalar)
        {
            if (IsScaled)
            {
                return;
            }
            
            ((IText)Item).Scale = scalar;

            Item.Location = InitialElementLocation.Scale(scalar);

            IsScaled = true;
        }

        /// <summary>
        /// Unlike Scale, this can run repeatedly and leaves IsScaled untouched.
        /// </summary>
        public override List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType)
        {
            return new List<WaitEvent>
            {
                ((IText)Item).ScaleTo(scalar, milliseconds, easeType),
                Item.MoveTo(InitialElementLocation.Scale(scalar), milliseconds, easeType, 0)
            };
        }
        public override void Dispose()
        {
            Item.Dispose();
        }
    }
}
