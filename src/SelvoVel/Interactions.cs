/*
 * Named constants for interaction numbers within a state, so activity code can compare
 * StateManager.Interaction with a name instead of a literal; each name equals the number it ends
 * with.
 */
namespace SelvoVel
{
    /// <summary>
    /// Interaction numbers within a state, for the activities that name them rather than write
    /// the number: StateManager.Interaction counts 0, 1, 2, ... from the state's first interaction.
    /// </summary>
    public static class Interactions
    {
        public const int Interaction0 = 0;
        public const int Interaction1 = 1;
        public const int Interaction2 = 2;
        public const int Interaction3 = 3;
        public const int Interaction4 = 4;
        public const int Interaction5 = 5;
        public const int Interaction6 = 6;
        public const int Interaction7 = 7;
        /// <summary>
        /// Zero to Eight repeat the values of Interaction0 to Interaction8, so either name gives
        /// the same number.
        /// </summary>
        public const int Zero = 0;
        public const int One = 1;
        public const int Two = 2;
        public const int Three = 3;
        public const int Four = 4;
        public const int Five = 5;
        public const int Six = 6;
        public const int Seven = 7;
        public const int Eight = 8;
        public const int Interaction8 = 8;
        public const int Interaction9 = 9;
        public const int Interaction10 = 10;
        public const int Interaction11 = 11;
        public const int Interaction12 = 12;
        public const int Interaction13 = 13;
        public const int Interaction14 = 14;
        public const int Interaction15 = 15;
        public const int Interaction16 = 16;
        public const int Interaction17 = 17;
        public const int Interaction18 = 18;
        public const int Interaction19 = 19;
    }
}
