/*
 * An assessment component built around one sentence with blanks and groups of options. Callers can
 * read the current blanks and option groups, list a group's options by its id, highlight or
 * unhighlight the option in a blank, and fetch the current sentence audio.
 */
using ValneRex.Components.CommonData;
using ValneRex.Media;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;

namespace ValneRex.Components.SentenceBuilderComponent
{
    public interface ISentenceBuilderComponent : IAssessmentComponent, IDisposable, IDownloadable, ILayoutRequired
    {
        event EventHandler<EventArgs> SentenceSegmentStarted;

        AudioSequence GetCurrentSentenceAudio();
        void HighlightOptionInSentence(string blankId);
        void UnhighlightOptionInSentence(string blankId);
        List<ISentenceBuilderOption> GetOptionsInOptionGroup(string groupID);
        List<ISentenceBuilderBlank> GetCurrentTargets();
        List<ISentenceBuilderOptionGroupData> GetCurrentOptionGroups();

        ISentenceBuilderSentence Sentence { get; }
    }
}
