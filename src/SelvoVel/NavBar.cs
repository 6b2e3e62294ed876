/*
 * Keeps the activity's navigation bar as one background graphic plus a dictionary of button
 * sprites keyed by NavBarButton, each button created against that background. Presses on built-in
 * buttons come back through one handler that picks the matching public event by key, while the
 * custom button calls the delegate it was given. The bar is placed only through MoveBar, which
 * LegacyShow, LegacyHide and Disable call right after setting _showing, so _showing always matches
 * the last target x. After construction every button stays hidden and disabled until EnableButton
 * or CreateCustomButton turns it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelvoVel.Sprites;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel
{
    /// <summary>
    /// The activity's navigation bar: a background graphic from the global media set with one
    /// button per NavBarButton given, each hidden and disabled until the activity enables it. The
    /// bar slides sideways between hidden offscreen (_showing null), minimized (false) and fully
    /// shown (true). A press on a button raises the event of that button.
    /// </summary>
    public class NavBar : INavBar, ISpritesUsed, IDisposable
    {
        /// <summary>
        /// The bar runs along the bottom of the 800 by 600 screen.
        /// </summary>
        private const double DefaultY = 540;
        /// <summary>
        /// Buttons sit in one row, left to right in the order they were added: the button added
        /// third, with two already in the dictionary, gets x = 10 + 2 × 70 = 150.
        /// </summary>
        private const double FirstButtonX = 10;
        private const double ButtonSpacing = 70;
        /// <summary>
        /// Width of the bar left on screen while it is minimized.
        /// </summary>
        private const double MinimizedWidth = 60;
        /// <summary>
        /// Duration given to SlideTo for every sliding move; moves without a transition jump at
        /// once.
        /// </summary>
        private const float TransitionMs = 500;
        /// <summary>
        /// Above the activity's sprites, below the pause and time-out screens (1900 and up).
        /// </summary>
        private const int NavBarZIndex = 1800;

        protected const double ButtonY = 5;

        /// <summary>
        /// One sprite per button kind. The dictionary's count also decides the next button's x, so
        /// a removal changes where the next added button lands.
        /// </summary>
        protected readonly Dictionary<NavBarButton, IButtonSprite> _buttons = new Dictionary<NavBarButton, IButtonSprite>();
        /// <summary>
        /// True when fully shown, false when minimized, null when hidden offscreen; it is also null
        /// until the first show call.
        /// </summary>
        protected bool? _showing;

        public event EventHandler<LetsGoButtonPressedEventArgs> LetsGoButtonPressed;
        public event EventHandler ListenButtonPressed;
        public event EventHandler PauseButtonPressed;
        public event EventHandler MoveOnButtonPressed;
        public event EventHandler PlayAgainButtonPressed;
        public event EventHandler PrinterButtonPressed;

        /// <summary>
        /// With showInitially the bar starts minimized, as LegacyShow(initial: true) leaves it.
        /// </summary>
        public NavBar(GraphicFactory graphicFactory, ButtonFactory buttonFactory, GlobalMediaContainer globalMediaContainer, List<NavBarButton> buttons, bool showInitially)
        {
            GraphicFactory = graphicFactory;
            ButtonFactory = buttonFactory;
            MediaSetGlobal = globalMediaContainer.MediaSet;
            Y = DefaultY;

            // The background is created before anything is placed, because NavbarHiddenX reads its
            // width and every button is created against it.
            NavBarBackground = GraphicFactory.Create(MediaSetGlobal, "NavBar_Background");
            NavBarBackground.SpriteController.Name = "Sprite_NavBar_Background";
            // Starts at x = -width, entirely offscreen, so nothing shows until a show call.
            NavBarBackground.Location = new Point(NavbarHiddenX, Y);
            NavBarBackground.ZIndex = NavBarZIndex;
            NavBarBackground.SetLayer(SpriteConstants.UILayer);

            foreach (var button in buttons)
            {
                // Buttons are created in list order, which fixes their left-to-right order on the
                // bar.
                CreateButton(button);
            }

            if (showInitially)
            {
                LegacyShow(initial: true, useTransition: false);
            }
        }

        protected GraphicFactory GraphicFactory { get; private set; }

        protected ButtonFactory ButtonFactory { get; private set; }

        protected IMediaSet MediaSetGlobal { get; private set; }

        public IGraphic NavBarBackground { get; private set; }

        /// <summary>
        /// The bar's top; the bar keeps it while it slides.
        /// </summary>
        public double Y { get; set; }

        public bool? IsShowing
        {
            get { return _showing; }
        }

        protected virtual double NavbarHiddenX
        {
            // Puts the bar's right edge at x 0, so all of it lies left of the screen. It is
            // virtual, so a derived bar can choose another hidden place.
            get { return -NavBarBackground.Width; }
        }

        protected double NavbarMinimizedX
        {
            // Leaves MinimizedWidth pixels on screen. With an 800-wide background, x = 60 - 800 =
            // -740, so the bar spans -740 to 60.
            get { return MinimizedWidth - NavBarBackground.Width; }
        }

        protected double NavbarVisibleX
        {
            get { return 0; }
        }

        #region Buttons

        /// <summary>
        /// Named after the button's first name in NavBarButton: its other names (Forward, Skip, ...)
        /// have the same value, and the value's ToString may give any of them.
        /// </summary>
        protected string BuildGraphicName(NavBarButton button)
        {
            // Finds the name by reflection over the enum's public static fields, which are its
            // declared members. First throws InvalidOperationException when no member has the
            // value, as with a value cast from an undeclared number. For Pause the result is
            // "NavBar_Pause".
            return "NavBar_" + typeof(NavBarButton).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => (NavBarButton)f.GetValue(null) == button).Name;
        }

        protected string BuildHighlightedGraphicName(NavBarButton button)
        {
            return BuildGraphicName(button) + "_Highlighted";
        }

        protected string BuildDepressedGraphicName(NavBarButton button)
        {
            return BuildGraphicName(button) + "_Depressed";
        }

        private void CreateButton(NavBarButton button)
        {
            var sprite = ButtonFactory.Create(MediaSetGlobal, BuildGraphicName(button), null, BuildDepressedGraphicName(button), NavBarBackground);
            AddButton(button, sprite);
            // The handler captures the button, so OnButtonPressed knows which event to raise for
            // this sprite.
            sprite.Pressed += (s, e) => OnButtonPressed(button, s, e);
        }

        private void AddButton(NavBarButton button, IButtonSprite sprite)
        {
            // The x comes from the count before this button is stored, so each new key lands one
            // slot to the right of the last one.
            sprite.Location = new Point(FirstButtonX + _buttons.Count * ButtonSpacing, ButtonY);
            sprite.Visible = false;
            sprite.Disable();
            // Indexer assignment replaces a key already present instead of throwing.
            // CreateCustomButton removes and disposes its old sprite before it gets here.
            _buttons[button] = sprite;
        }

        private void OnButtonPressed(NavBarButton button, object sender, PressEventArgs e)
        {
            // Values with no case here, Custom among them, raise no event. The custom button's
            // press goes to the delegate passed to CreateCustomButton.
            switch (button)
            {
                case NavBarButton.LetsGo:
                    // Only Let's Go wraps the press arguments, handing them to its handlers inside
                    // LetsGoButtonPressedEventArgs.
                    RaiseLetsGoButtonPressed(sender, new LetsGoButtonPressedEventArgs(e));
                    break;
                case NavBarButton.Listen:
                    ListenButtonPressed.RaiseEvent(sender, EventArgs.Empty);
                    break;
                case NavBarButton.Pause:
                    PauseButtonPressed.RaiseEvent(sender, EventArgs.Empty);
                    break;
                case NavBarButton.MoveOn:
                    MoveOnButtonPressed.RaiseEvent(sender, EventArgs.Empty);
                    break;
                case NavBarButton.PlayAgain:
                    PlayAgainButtonPressed.RaiseEvent(sender, EventArgs.Empty);
                    break;
                case NavBarButton.Printer:
                    PrinterButtonPressed.RaiseEvent(sender, EventArgs.Empty);
                    break;
            }
        }

        protected void RaiseLetsGoButtonPressed(object sender, LetsGoButtonPressedEventArgs e)
        {
            LetsGoButtonPressed.RaiseEvent(sender, e);
        }

        /// <summary>
        /// Null for a button this bar does not have.
        /// </summary>
        public IButtonSprite GetButtonSprite(NavBarButton button)
        {
            IButtonSprite sprite;
            // TryGetValue leaves sprite null when the key is absent, so callers must check it
            // before use.
            _buttons.TryGetValue(button, out sprite);
            return sprite;
        }

        /// <summary>
        /// Adds a button of the activity's own media (normalName and normalName + "_Depressed")
        /// in place of the previous custom button; a press on it calls pressed.
        /// </summary>
        public DownloadWaitEvent CreateCustomButton(IMediaSet mediaSet, string normalName, EventHandler<PressEventArgs> pressed)
        {
            // Only one custom button exists at a time. The old one leaves the dictionary before
            // the new one is added, so the new one takes the slot given by the count after
            // removal. With three built-in buttons and an old custom one, the count drops to 3 and
            // the new button sits at 10 + 3 × 70 = 220.
            var old = GetButtonSprite(NavBarButton.Custom);
            if (old != null)
            {
                _buttons.Remove(NavBarButton.Custom);
                old.Dispose();
            }

            var sprite = ButtonFactory.Create(mediaSet, normalName, null, normalName + "_Depressed", NavBarBackground);
            AddButton(NavBarButton.Custom, sprite);
            sprite.Pressed += pressed;
            // Unlike built-in buttons, the custom one is enabled and shown at once.
            EnableButton(NavBarButton.Custom);
            // Hands the caller the sprite's download wait, so it can wait until the custom media
            // has loaded.
            return sprite.Download();
        }

        public void EnableButton(NavBarButton button, bool hidden = false)
        {
            var sprite = GetButtonSprite(button);
            if (sprite == null) return;

            // With hidden true the button is enabled but stays invisible; with false it is made
            // visible.
            sprite.Visible = !hidden;
            sprite.Enable(true);
        }

        public void DisableButton(NavBarButton button, bool hidden = false)
        {
            var sprite = GetButtonSprite(button);
            if (sprite == null) return;

            // Visibility changes only when hidden is true; otherwise the button keeps whatever
            // visibility it had.
            sprite.Disable(!hidden);
            if (hidden)
            {
                sprite.Visible = false;
            }
        }

        public bool IsButtonEnabled(NavBarButton button)
        {
            var sprite = GetButtonSprite(button);
            // False both for a disabled button and for a key the bar does not have.
            return sprite != null && sprite.IsEnabled;
        }

        public void Highlight(NavBarButton button)
        {
            // Unlike EnableButton, this method and the three below expect the button to exist on
            // the bar, because GetButtonSprite returns null for a missing one.
            GetButtonSprite(button).Highlight();
        }

        public void Unhighlight(NavBarButton button)
        {
            GetButtonSprite(button).Unhighlight();
        }

        public void StartFlashing(NavBarButton button)
        {
            GetButtonSprite(button).StartFlashing();
        }

        public void StopFlashing(NavBarButton button)
        {
            GetButtonSprite(button).StopFlashing();
        }

        #endregion

        #region Showing

        public void LegacyShow(bool initial = false, bool useTransition = false)
        {
            // initial means minimized: _showing becomes false and the target is the minimized x.
            // Otherwise _showing is true and the target is fully shown at x 0.
            _showing = !initial;
            MoveBar(initial ? NavbarMinimizedX : NavbarVisibleX, useTransition);
        }

        public void Show(bool initial = false, bool useTransition = false)
        {
            LegacyShow(initial, useTransition);
        }

        public void LegacyHide(bool useTransition = false)
        {
            // A hide with a transition only slides the bar to minimized and sets false. Only an
            // instant hide puts the bar fully offscreen and sets null.
            if (useTransition)
            {
                _showing = false;
                MoveBar(NavbarMinimizedX, true);
            }
            else
            {
                _showing = null;
                MoveBar(NavbarHiddenX, false);
            }
        }

        public void Disable()
        {
            // Every button is disabled and hidden, then the bar jumps offscreen. Buttons come back
            // only through EnableButton.
            foreach (var button in _buttons.Keys)
            {
                DisableButton(button, true);
            }
            LegacyHide(useTransition: false);
        }

        private void MoveBar(double x, bool useTransition)
        {
            // Stops any slide still under way first, so an earlier SlideTo cannot keep moving the
            // bar after this new position is set.
            NavBarBackground.StopMovement();
            if (useTransition)
            {
                // Y stays fixed and only x changes, so the bar always slides sideways.
                NavBarBackground.SlideTo(new Point(x, Y), TransitionMs);
            }
            else
            {
                NavBarBackground.Location = new Point(x, Y);
            }
        }

        public virtual void Resize(double scaleFactor, bool resizeChildren = true)
        {
            // Only the background is resized here; whether the buttons follow depends on
            // resizeChildren as the background handles it.
            NavBarBackground.Resize(scaleFactor, resizeChildren);
        }

        #endregion

        public virtual List<IDownloadable> GetSpritesUsed()
        {
            // Background first, then buttons in dictionary order.
            var list = new List<IDownloadable> { NavBarBackground };
            foreach (var button in _buttons.Values)
            {
                list.Add(button);
            }
            return list;
        }

        public virtual void Dispose()
        {
            // Buttons are disposed before the background they were created against. Clearing the
            // dictionary makes GetButtonSprite return null afterwards.
            foreach (var button in _buttons.Values)
            {
                button.Dispose();
            }
            _buttons.Clear();
            NavBarBackground.Dispose();
        }
    }
}
