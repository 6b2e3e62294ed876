/*
 * Tracks every network request by key and reports overall progress and a label for what is
 * loading. StartedFetching records a request with a label picked from its fetch type or file
 * extension, and Success and Failure both mark it completed. CurrentTask and PercentDone read that
 * record on demand. The dictionary is static, so all instances share one set of requests, and
 * constructing any instance clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ValneRex.Framework;

namespace Assets.Source.Framework
{
    /// <summary>
    /// Based on (hooked into, typically) INetworkGet.
    /// </summary>
    public class NetworkLoadingProgress : INetworkEvents, IProgress
    {
        protected class CompletionInfo
        {
            public RequestInfo Info;
            public bool Completed;
            public LanguageString Description;
        }

        public NetworkLoadingProgress()
        {
            Reset();
        }

        protected static Dictionary<string, CompletionInfo> _requests = new Dictionary<string, CompletionInfo>();

        public void Reset()
        {
            _requests.Clear();
        }

        public void StartedFetching(string key, RequestInfo info)
        {
            // Restarting a key replaces its entry, which resets Completed to false.
            _requests[key] = new CompletionInfo { Info = info, Description = GetDescription(info) };
        }

        public void Retrying(string url)
        {
            
        }

        public void Success(string url)
        {
            // Keys never passed to StartedFetching are ignored.
            if (_requests.ContainsKey(url))
            {
                _requests[url].Completed = true;
            }
        }

        /// <summary>
        /// Failure counts as completion just like Success, so a failed request stops holding up
        /// CurrentTask.
        /// </summary>
        public void Failure(string url)
        {
            if (_requests.ContainsKey(url))
            {
                _requests[url].Completed = true;
            }
        }

        /// <summary>
        /// GetWww requests are labelled as connecting whatever their URL. Otherwise the label comes
        /// from the URL's final extension, compared case-insensitively: "a/b.PNG" gives "png", so
        /// DownloadingImage. A URL ending in a query string, such as "b.png?v=1", has no match and
        /// gets Empty.
        /// </summary>
        protected LanguageString GetDescription(RequestInfo info)
        {
            if (info == null)
            {
                return LanguageString.Empty;
            }

            if (info.FetchType == NetworkFetchType.GetWww)
            {
                return LanguageString.Connecting;
            }

            if (info.Url == null)
            {
                return LanguageString.Empty;
            }

            var m = Regex.Match(info.Url, @"\.(\w+)$");
            if (!m.Success)
            {
                return LanguageString.Empty;
            }

            switch (m.Groups[1].Value.ToLower())
            {
                case "ogg":
                case "mp3":
                    return LanguageString.DownloadingAudio;
                case "png":
                case "jpg":
                    return LanguageString.DownloadingImage;
                case "ogv":
                case "mp4":
                    return LanguageString.DownloadingVideo;
                case "iab":
                case "aab":
                case "sab":
                    return LanguageString.DownloadingContent;
            }
            return LanguageString.Empty;
        }

        public LanguageString CurrentTask
        {
            get
            {
                // All is also true for an empty dictionary, so no requests yields Empty.
                if (_requests.All(x => x.Value.Completed))
                {
                    return LanguageString.Empty;
                }

                // Unfinished requests are grouped by label, and the label whose requests have the
                // fewest bytes done (Size × Progress summed) wins.
                return
                    _requests.Where(x => !x.Value.Completed)
                        .GroupBy(x => x.Value.Description)
                        .OrderBy(g => g.Sum(x => x.Value.Info.Size * x.Value.Info.Progress))
                        .Select(g => g.Key)
                        .First();
            }
        }

        /// <summary>
        /// From 0 to 1
        /// </summary>
        public float PercentDone
        {
            // Sums over every request, completed or not. For example, sizes 100 and 300 at
            // progress 1.0 and 0.5 give done 100 + 150 = 250 of 400, so 0.625. Each request's done
            // bytes are truncated to int before adding.
            get
            {
                int total = 0;
                int done = 0;
                foreach (var pair in _requests)
                {
                    total += pair.Value.Info.Size;
                    done += (int)(pair.Value.Info.Size * pair.Value.Info.Progress);
                }
                // Avoids dividing by zero when nothing is tracked or all sizes are 0.
                if (total == 0)
                {
                    return 0;
                }
                return ((float)done) / total;
            }
        }
    }
}
