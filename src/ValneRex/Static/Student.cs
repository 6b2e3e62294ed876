using QuaviTix;
using QuaviTix.Support;
using WrittenLanguage = Lanvania.Data.Runtime.WrittenLanguage;

namespace ValneRex.Static
{
    /// <summary>
    /// Statically hold information about the student.
    /// </summary>
    public static class Student
    {
        /// <summary>
        /// Native language of the student.
        /// </summary>
        public static Language L1 { get; set; }
        /// <summary>
        /// Language that the student is trying to learn.
        /// </summary>
        public static Language L2 { get; set; }
        /// <summary>
        /// All of the language support option the student is registred for.
        /// </summary>
        public static LanguageSupportOptions LanguageSupportOptions { get; set; }

        /// <summary>
        /// Name of the student.
        /// </summary>
        public static string StudentName { get; set; }

        /// <summary>
        /// Nickname of the student.
        /// </summary>
        public static string Nickname { get; set; }

        /// <summary>
        /// Written language that the student uses.
        /// </summary>
        public static WrittenLanguage WrittenLanguage { get; set; }

        /// <summary>
        /// Runs SetToDefault before any first use, so the fields are never left unset.
        /// </summary>
        static Student()
        {
            SetToDefault();
        }

        /// <summary>
        /// Show that nothing has been set for the student.
        /// </summary>
        public static void SetToDefault()
        {
            L1 = Language.English;
            L2 = Language.English;
            LanguageSupportOptions = LanguageSupportOptions.AllOn;
            // Bracketed placeholders mark that no real name has been loaded yet.
            Nickname = "[Nickname]";
            StudentName = "[StudentName]";
            WrittenLanguage = WrittenLanguage.English;
        }
    }
}
