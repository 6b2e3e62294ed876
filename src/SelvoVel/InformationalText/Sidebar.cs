/*
 * Shows a sidebar panel: a background graphic, which the base class also holds as its image and
 * optional caption, overlaid with a centred heading and a body text. Presses on the heading, the
 * body or the background all feed into the sidebar's own three press events. Highlighting lifts
 * the background to z-index 100, and unhighlighting puts back the z-index it had before.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.InformationalText
{
    public class Sidebar : TextBookImage
    {
        private const int HEAD_FONT_SIZE = 18;
        private const int CONTENT_FONT_SIZE = 16;

        /// <summary>
        /// Z-index the graphic had before HighlightGraphic lifted it to 100; it stays 0 until the
        /// first highlight.
        /// </summary>
        private int _oldZIndex;

        public IGraphic Background { get; private set; }
        public IText Heading { get; private set; }
        public IText Content { get; private set; }

        private EventHandler<PressEventArgs> _pressBegan;
        public event EventHandler<PressEventArgs> PressBegan
        {
            add { _pressBegan += value; }
            remove { _pressBegan -= value; }
        }

        private EventHandler<PressEventArgs> _pressEnded;
        public event EventHandler<PressEventArgs> PressEnded
        {
            add { _pressEnded += value; }
            remove { _pressEnded -= value; }
        }

        private EventHandler<PressEventArgs> _pressed;
        public event EventHandler<PressEventArgs> Pressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        public Sidebar(Activity activity, IGraphic bg, String head, String body, bool rightAligned = true, String caption = "") : base(activity, bg, caption, rightAligned)
        {
            Background = bg;
            Heading = activity.InitializeText(head, bg.Width, (bg.Height / 2), new Point(0, -8), bg, HEAD_FONT_SIZE);
            Heading.TextAlignment = TextAlignment.Center;
            Heading.VerticalContentAlignment = VerticalContentAlignment.Center;
            Heading.SetHighlightColor(PageDefaults.TEXT_COLOR);
            Heading.Visible = false;

            // Content overlaps Heading and starts 26 pixels above Heading's bottom; with bg 200
            // high and Heading reporting its 100, Content is about 133 high and starts near y 74.
            Content = activity.InitializeText(body, bg.Width, (bg.Height / 1.5), new Point(0, (Heading.Height - 26)), bg, CONTENT_FONT_SIZE);
            Content.TextAlignment = TextAlignment.Center;
            Content.VerticalContentAlignment = VerticalContentAlignment.Center;
            Content.FontFamily = FontFamily.Arial;
            Content.SetHighlightColor(PageDefaults.TEXT_COLOR);
            Content.Visible = false;

			Alignment = rightAligned ? VisualAidHorizontalAlignment.Right : VisualAidHorizontalAlignment.Left;

            // Both texts start hidden, and nothing here shows them. All nine subscriptions pass
            // the original sprite on as sender, with a new SidebarEventArgs whose SidebarText is
            // left unset.
            Heading.PressBegan += (s, e) => _pressBegan.RaiseEvent(s, new SidebarEventArgs());
            Heading.PressEnded += (s, e) => _pressEnded.RaiseEvent(s, new SidebarEventArgs());
            Heading.Pressed += (s, e) => _pressed.RaiseEvent(s, new SidebarEventArgs());

            Content.PressBegan += (s, e) => _pressBegan.RaiseEvent(s, new SidebarEventArgs());
            Content.PressEnded += (s, e) => _pressEnded.RaiseEvent(s, new SidebarEventArgs());
            Content.Pressed += (s, e) => _pressed.RaiseEvent(s, new SidebarEventArgs());

            bg.PressBegan += (s, e) => _pressBegan.RaiseEvent(s, new SidebarEventArgs());
            bg.PressEnded += (s, e) => _pressEnded.RaiseEvent(s, new SidebarEventArgs());
            bg.Pressed += (s, e) => _pressed.RaiseEvent(s, new SidebarEventArgs());
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so only calls made through a
        /// Sidebar-typed reference get the z-order change.
        /// </summary>
        public new virtual void HighlightGraphic()
        {
            // Saving only when the z-index is not already 100 stops a repeated highlight from
            // overwriting the saved value: with ZIndex 5, the first call saves 5, a second call
            // keeps 5, and unhighlighting restores 5.
            if (Graphic.ZIndex != 100)
            {
                _oldZIndex = Graphic.ZIndex;
            }

            Graphic.ZIndex = 100;
            Graphic.Highlight();
        }

        public new virtual void UnhighlightGraphic()
        {
            Graphic.ZIndex = _oldZIndex;
            Graphic.Unhighlight();
        }

        /// <summary>
        /// Background is the same object as the base Graphic, so base.Dispose releases it along
        /// with any caption.
        /// </summary>
        public override void Dispose()
        {
            Heading.Dispose();
            Content.Dispose();
            base.Dispose();
        }
    }
}
