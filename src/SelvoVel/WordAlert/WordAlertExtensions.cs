/*
 * Adds a string helper that strips every ordinary space but leaves tabs intact.
 */
using SelvoVel;
using System;

namespace SelvoVel.WordAlert
{
    public static class WordAlertExtensions
    {
        public static string RemoveSpaces(this string str)
        {
            return str.Replace(" ", "");
        }
    }
}
