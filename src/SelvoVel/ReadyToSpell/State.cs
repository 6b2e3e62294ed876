namespace SelvoVel.ReadyToSpell
{
    /// <summary>
    /// ReadyToSpell's state numbers: the intro, the first-time tutorial (2 to 8), then the
    /// spelling rounds. Each is the number of the activity's StateN method.
    /// </summary>
    public static class State
    {
        public const int INTRO = 1;
        public const int FIRST_TIME_FRAMEWORK = 2;
        public const int FIRST_TIME_STICKYNOTE = 3;
        public const int FIRST_TIME_ENDING = 4;
        public const int FIRST_TIME_FINISH = 5;
        public const int FIRST_TIME_FINAL_INSTRUCT = 6;
        public const int FIRST_TIME_PUSHPIN = 7;
        public const int FIRST_TIME_GOOD_JOB = 8;
        public const int SET_UP_WORD_DISPLAY = 9;
        public const int INCORRECT_RESPONSE = 10;
        public const int VERY_INCORRECT_RESPONSE = 11;
        public const int CORRECT_WORD = 12;
        public const int END = 13;
    }
}
