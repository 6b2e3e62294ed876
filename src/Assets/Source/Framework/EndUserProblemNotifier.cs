/*
 * Shows the end user a loading throbber or an error panel, based on a static table of current
 * problems keyed by string. Callers report problems with ProblemHappening and clear them with
 * ProblemResolved; each call then runs GetTheRightPanelUp, which picks one panel from the problem
 * types present. The panel prefabs are loaded from Resources and instantiated on demand. Hiding
 * plays the entry animation in reverse and destroys the panel after a delay. Each time a panel is
 * shown, its problem details are logged and an analytics event is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ValneRex.Framework;
using ModestTree;
using UnityEngine;

namespace Assets.Source.Framework
{
    public class EndUserProblemNotifier : IProblemNotifier
    {
        protected class Problem
        {
            public ProblemType Type;
            public ITroubleshootingInfo Info;
            public string URL;

            public Problem(ProblemType type, ITroubleshootingInfo info)
            {
                Type = type;
                Info = info;
                // Takes the rest of the line after " URL: " and needs a newline after it; a URL on
                // the final line with no trailing newline gives an empty URL.
                Match match = Regex.Match(info.Info, " URL: (.*)\\n");
                URL = match.Success ? match.Groups[1].Value : string.Empty;
            }
        }
        /// <summary>
        /// Static, so every notifier instance shares one problem set.
        /// </summary>
        private static readonly Dictionary<string, Problem> _currentProblems = new Dictionary<string, Problem>();

        private static GameObject _loadingPanel;
        private static GameObject _errorPanel;
        private readonly ILogger _log;
        private readonly ITroubleshootingInfo _clientInfo;
        private readonly IAnalytics _analytics;

        /// <summary>
        /// Joins the details of every non-Loading problem for the error panel, re-read on each get.
        /// </summary>
        private class ProblemInfo : ITroubleshootingInfo
        {
            private const int MaxLines = 24;

            public string Info
            {
                get
                {
                    IEnumerable<string> infoArray = _currentProblems.Where(x => x.Value.Type != ProblemType.Loading).Select(x => x.Value.Info.Info);
                    StringBuilder infoBuilder = new StringBuilder();
                    int linesCount = 0;
                    foreach (string info in infoArray)
                    {
                        // Counts newline-separated pieces, so "a\nb" is 2 lines and a trailing
                        // newline adds one more.
                        int length = info.Split('\n').Length;
                        // With problems of 10, 10 and 10 lines, the first two are appended (20
                        // lines); the third would reach 30 > 24, so "..." is appended and the loop
                        // stops.
                        if (linesCount + length > MaxLines)
                        {
                            infoBuilder.Append("...");
                            break;
                        }
                        infoBuilder.Append(info);
                        infoBuilder.Append("\n");
                        linesCount += length;
                    }
                    return infoBuilder.ToString();
                }
            }
        }

        public EndUserProblemNotifier(ILogger log, IAnalytics analytics, ITroubleshootingInfo clientInfo)
        {
            _log = log;
            _analytics = analytics;
            _clientInfo = clientInfo;
        }

        public void ProblemHappening(string key, ProblemType type, ITroubleshootingInfo info)
        {
            // A repeated key keeps the first problem's type and info, but the panel is still
            // refreshed.
            if (!_currentProblems.ContainsKey(key))
            {
                _currentProblems.Add(key, new Problem(type, info));
                _log.Debug("EndUserProblemNotifier problem: " + type + " " + key);
            }
            GetTheRightPanelUp();
        }

        public void ProblemResolved(string key)
        {
            // An unknown key changes nothing apart from the panel refresh below.
            if (_currentProblems.ContainsKey(key))
            {
                _log.ForceLogToEngine(
                    LogLevel.Info,
                    string.Format("{3} Problem Resolved: {0}, Type: {2}, Info: {1}", key,
                        _currentProblems[key].Info.Info, _currentProblems[key].Type, DateTime.Now));
                _currentProblems.Remove(key);
            }
            GetTheRightPanelUp();
        }

        public void ClearAllProblems()
        {
            _currentProblems.Clear();
            HideErrorPanel();
            HideLoadingPanel();
        }

        /// <summary>
        /// Drops the panel references without destroying the panel objects, unlike
        /// ClearAllProblems.
        /// </summary>
        public void Reset()
        {
            _currentProblems.Clear();
            _loadingPanel = null;
            _errorPanel = null;
        }

        /// <summary>
        /// IFX problems take priority over Loading ones. Problems of any other type never raise a
        /// panel on their own, but ShowErrorPanel still includes their details.
        /// </summary>
        private void GetTheRightPanelUp()
        {
            bool loadingOn = _currentProblems.Any(problem => problem.Value.Type == ProblemType.Loading);
            bool errorOn = _currentProblems.Any(problem => problem.Value.Type == ProblemType.IFX);
            if (errorOn)
            {
                HideLoadingPanel();
                // Uses Unity's bool conversion, so a destroyed panel also counts as absent and is
                // recreated.
                if (!(_errorPanel))
                    ShowErrorPanel();
            }
            else if (loadingOn)
            {
                HideErrorPanel();
                if (!(_loadingPanel))
                    ShowLoadingPanel();
            }
            else
            {
                HideErrorPanel();
                HideLoadingPanel();
            }
        }

        private void ShowLoadingPanel()
        {
            _loadingPanel = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/NetworkLoading", typeof(GameObject))) as GameObject;
            // Applies the same 24-line cap as ProblemInfo, but only to Loading problems, for the
            // log message.
            var problemInfo = _currentProblems.Where(x => x.Value.Type == ProblemType.Loading).Select(x => x.Value.Info.Info);
            StringBuilder problemInfoBuilder = new StringBuilder();
            int currentLines = 0;
            foreach (string problemString in problemInfo)
            {
                int numberOfLines = problemString.Split('\n').Length;
                if(currentLines + numberOfLines > 24)
                {
                    problemInfoBuilder.Append("...");
                    break;
                }
                else
                {
                    problemInfoBuilder.Append(problemString);
                    problemInfoBuilder.Append("\n");
                    currentLines += numberOfLines;
                }
            }
            string message = string.Format("Network throbber shown. Problem info: {0}, Client info: {1}", problemInfoBuilder.ToString(), _clientInfo.Info);
            _log.Warning(message);
            _analytics.Event("Network", "ThrobberShown");
        }

        private void HideLoadingPanel()
        {
            if (_loadingPanel == null) return;

            var animationComponent = _loadingPanel.GetComponent<Animation>();
            if (animationComponent == null)
            {
                _log.Info("Unable to find animation object on the loading panel.");
                UnityEngine.Object.Destroy(_loadingPanel);
                _loadingPanel = null;
                return;
            }

            // A negative speed, with time starting at the clip's end, plays the entry animation
            // backwards.
            animationComponent["NetworkLoadingEnter"].speed = -1;
            animationComponent["NetworkLoadingEnter"].time = animationComponent["NetworkLoadingEnter"].length;
            animationComponent.Play("NetworkLoadingEnter");
            // Destroys the panel after the clip's full length. The field is cleared right away, so
            // a new panel can be shown while this one fades out.
            UnityEngine.Object.Destroy(_loadingPanel, animationComponent["NetworkLoadingEnter"].length);
            _loadingPanel = null;
        }

        private void ShowErrorPanel()
        {
            // Collects the URLs of non-Loading problems into a set; problems with no URL add one
            // empty entry.
            var problems = _currentProblems.Where(x => x.Value.Type != ProblemType.Loading).Select(x => x.Value.URL).ToHashSet();
            string title = "";
            string text = "";
            int image = 0;

            // The checks run in order, so a student-data URL wins over a sequencer URL, and
            // anything else falls back to the media message. The image index is passed on to the
            // panel along with the text.
            if (problems.Any(x => x.Contains("studentData")))
            {
                title = "Student Data Issue";
                text = "We’re having some difficulty connecting to Northwind servers.";
                image = 2;
            }
            else if (problems.Any(x => x.Contains("https://sequencer.northwind.example")))
            {
                title = "Sequencer Issue";
                text = "Looks like it’s taking longer than expected to connect to the Northwind servers right now.";
                image = 1;
            }
            else
            {
                title = "Media Issue";
                text = "We’re having some trouble downloading media files right now.";
                image = 0;
            }
            // The panel receives the live ProblemInfo, so its text follows later changes to the
            // problem set.
            ProblemInfo info = new ProblemInfo();

            _errorPanel = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/DelightfulDiagnostics", typeof (GameObject))) as GameObject;
            var diag = _errorPanel.GetComponent<DelightfulDiagnostics>();
            diag.SetData(info, title,
                text, image);
            _log.ErrorFormat("Delayed Session encountered. Problem info: {0}, Client info: {1}", info.Info, _clientInfo.Info);
            _analytics.Event("Network", "SadCatShown");
        }

        private void HideErrorPanel()
        {
            if (_errorPanel == null) return;

            var animationComponent = _errorPanel.GetComponent<Animation>();
            if (animationComponent == null)
            {
                _log.Info("Unable to find animation object on error panel.");
                UnityEngine.Object.Destroy(_errorPanel);
                _errorPanel = null;
                return;
            }

            // Speed -2 plays the clip backwards in half its length. Destruction waits the full
            // length plus one second.
            animationComponent["EnterDiagnostics"].speed = -2;
            animationComponent["EnterDiagnostics"].time = animationComponent["EnterDiagnostics"].length;
            animationComponent.Play("EnterDiagnostics");
            UnityEngine.Object.Destroy(_errorPanel, animationComponent["EnterDiagnostics"].length + 1);
            _errorPanel = null;
        }
    }
}
