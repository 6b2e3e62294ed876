namespace SelvoVel.Passage
{
    /// <summary>
    /// States of the activities that read a passage book, which its pages send them to.
    /// </summary>
    public static class State
    {
        public static class AnswerOnYourOwn
        {
            /// <summary>
            /// AnswerOnYourOwn's SHOW_GLOSSARY_STATE: a bold word was pressed and the glossary
            /// shows it.
            /// </summary>
            public const int UsingGlossaryPaused = 100;
        }
    }
}
