/*
 * Runs a start step that returns a QuaviTix task, caches media for sets of languages and returns a
 * bool status, and clears cached media or IMLs.
 */
using System.Collections.Generic;

using QuaviTix;
using QuaviTix.Tasks;

namespace ValneRex.Framework
{
    public interface IPreGameAction
    {
        bool NewLanguage { get; set; }

        /// <summary>
        /// Task resolves to QuaviTix.Tasks.Task, because System.Threading.Tasks is not imported
        /// here.
        /// </summary>
        Task Start();

        bool CacheMediaAndGetStatus(HashSet<Language> cachableLanguages, HashSet<Language> newLanguages);

        void ClearCachedMedia();

        void ClearCachedIMLs();
    }
}
