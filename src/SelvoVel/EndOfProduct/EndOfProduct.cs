using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.EndOfProduct
{
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.ResearchLab)]
    [ProductFeature(Product.All)]
    public class EndOfProduct : Activity
    {
        IGraphic _background;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dependencies">Services injected into the activity</param>
        public EndOfProduct(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        [State(1)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Initialise components
                    _background = InitializeGraphic("background");
                    // Anchors the background at the top-left corner.
                    _background.Location = new Point(0, 0);
                    // Print is offered only when printing is enabled.
                    if (IsPrintingEnabled)
                        NavBar.EnableButton(NavBarButton.Print, false);
                    break;
                // The nav bar is set up once here. Timers stop so no inactivity prompt fires while
                // the screen waits.
                case 1:
                    // Disable back button
                    NavBar.DisableButton(NavBarButton.Back, true);
                    // Enable the nav bar check arrow button
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    // Start the nav bar check arrow button flashing
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    // Show the nav bar
                    NavBar.LegacyShow(false);
                    // Enable user input
                    UserInput.Enable();
                    // Stop all inactivity timers
                    TimeOutManager.Stop();
                    break;
                // Any later interaction repeats rather than advancing, so the state stays on this
                // screen.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
