using System.Text;
using QuaviTix;

namespace SelvoVel.Extensions
{
    public static class LanguageExtensions
    {
        /// <summary>
        /// The language's name for a list: its words spaced out, without the variant after an
        /// underscore (HaitianCreole gives "Haitian Creole", Spanish_NorthAmerican "Spanish").
        /// </summary>
        public static string ToShortFriendlyName(this Language language)
        {
            var name = language.ToString().Split('_')[0];
            var friendly = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                {
                    friendly.Append(' ');
                }
                friendly.Append(name[i]);
            }
            return friendly.ToString();
        }
    }
}
