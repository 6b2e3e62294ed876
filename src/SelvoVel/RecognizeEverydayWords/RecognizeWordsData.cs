/*
 * Extension lookup that returns null instead of throwing when the key is absent.
 */
namespace SelvoVel.RecognizeEverydayWords {
    using System.Collections.Generic;

    public static class RecognizeWordsData {

        public static string GetValueForKey(this Dictionary<string, string> data, string key) {
            string value;
            // TryGetValue leaves value null for a missing key, but a null key still throws
            // ArgumentNullException.
            data.TryGetValue(key, out value);
            return value;
        }

    }
}
