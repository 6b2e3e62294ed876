namespace Lanvania.Automation
{
    /// <summary>
    /// State numbers, for the tests that name them rather than write the number (the activity's
    /// [State] numbers; Zero is the test's own state before the activity's first).
    /// </summary>
    public static class States
    {
        public const int Zero = 0;
        public const int One = 1;
        public const int Two = 2;
        public const int Three = 3;
        public const int Four = 4;
        public const int Five = 5;
        public const int Six = 6;
        public const int Seven = 7;
        public const int Eight = 8;
        public const int Nine = 9;
        public const int Ten = 10;
        public const int Eleven = 11;
        public const int Twelve = 12;
    }
}
