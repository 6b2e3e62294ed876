using System.Collections.Generic;
using System.IO;
using QuaviTix;
using QuaviTix.Tasks;

namespace SelvoVel
{
    /// <summary>
    /// Works out which media the client must download or delete for a media set.
    /// </summary>
    public interface IMediaLocator
    {
        Task<IMLEntryDiff> GetDiffForMediaSet(string activityName, HashSet<Language> cachableLanguages, HashSet<Language> newLanguages, bool allowArchive = true);

        Task<HashSet<ImlEntry>> GetCommonMediaEntries();

        List<ImlEntry> GetEntriesFromIMLFile(Stream stream, HashSet<Language> languages, string mediaSetName, bool onlyReturnLanguageMedia = false);

        Task<bool> CopyBundledIMLToProcessedDirectory(string activityName);
    }
}
