/*
 * Lists media set names, either all sets or only the Spanish and English ones.
 */
using System.Collections.Generic;

namespace SelvoVel
{
    public interface ICacheListProvider
    {
        IList<string> GetMediaSets();

        IList<string> GetSpanishAndEnglishMediaSets();
    }
}
