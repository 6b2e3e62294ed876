namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// The scenes SceneManager loads, by name.
    /// </summary>
    public static class ScenesClass
    {
        /// <summary>
        /// The end of the teacher's edition mode, loaded when a curriculum selection fails.
        /// </summary>
        public static class TeacherEdModeEnd
        {
            public const string Path = "TeacherEdModeEnd";
        }
    }
}
