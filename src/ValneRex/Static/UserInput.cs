namespace ValneRex.Static
{
    /// <summary>
    /// Overall control of user input on the app.
    /// </summary>
    public class UserInput
    {
        /// <summary>
        /// Is user input enabled.
        /// </summary>
        public static bool IsEnabled { get; private set; }

        /// <summary>
        /// Enabled and disabled through these two methods only; the setter is private.
        /// </summary>
        public static void Enable()
        {
            IsEnabled = true;
        }

        public static void Disable()
        {
            IsEnabled = false;
        }
    }
}
