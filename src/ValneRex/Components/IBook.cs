/*
 * Declares a paged book component that is disposable, downloadable, visible, scalable and
 * interruptible. Pages are held in a dictionary keyed by an int page number. CurrentPage,
 * PageCount and the highest and lowest available pages describe where the reader is and can go.
 * CreateBook returns a single WaitEvent, and each page turn raises PageTurned. The reading methods
 * take an AudioHighlightOption and return wait events. Text styling comes as paired highlight,
 * bold and selectable-phrase calls, each addressed by page, text box and instance.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IBook : IDisposable, IDownloadable, IVisibleComponent, IScalable, IInterruptible
    {
        Dictionary<int, IPage> Pages { get; }

        IGraphic ForwardPageTurnIndicatorGraphic { get; }

        IGraphic BackPageTurnIndicatorGraphic { get; }

        BookData BookData { get; }

        int CurrentPage { get; }

        string Name { get; }

        int Number { get; }

        bool IsReview { get; }

        int LessonNumber { get; }

        int MidStartPage { get; }

        int EndStartPage { get; }

        List<string> StretchWords { get; }

        List<string> SightWords { get; }

        Point TitleLoc { get; }

        Point AuthorLoc { get; }

        Point IllustratorLoc { get; }

        PageTurnAnimationType PageTurnAnimation { get; set; }

        PageVisibilityOptions PageVisibilityOptions { get; }

        BookOperations BookOperations { get; set; }

        bool UserPageTurnEnabled { get; set; }

        ISprite Parent { get; }

        int PageCount { get; }

        Point ScreenLocation { get; }

        ISprite BookSprite { get; }

        IGlossaryComponent GlossaryComponent { get; }

        int HighestAvailablePage { get; }

        int LowestAvailablePage { get; }

        List<IndividualWordCase> IndividualWordCases { get; }

        bool HasCountryOfOrigin { get; }

        int CurrentPageWordCount { get; }

        IMediaSet MediaSet { get; }

        WaitEvent CreateBook();

        void TurnToPage(int pageNumber);

        void TurnToNextPage();

        void TurnToPreviousPage();

        event EventHandler<PageTurnedEventArgs> PageTurned;

        /// <summary>
        /// Takes page numbers as params, so callers can pass them inline or as an int array.
        /// </summary>
        void LimitToPages(params int[] pages);

        /// <summary>
        /// Returns a PageReadWaitEvent for the whole current page, whereas the line and text-box
        /// readers below return AudioWaitEvent.
        /// </summary>
        PageReadWaitEvent ReadCurrentPage(AudioHighlightOption audioHighlightOption);

        AudioWaitEvent ReadLineOnCurrentPage(int box, int line, AudioHighlightOption audioHighlightOption);

        AudioWaitEvent ReadTextBox(int box, AudioHighlightOption audioHighlightOption);

        GlossaryEntryData GetGlossaryEntryDataByWord(string word);

        void Enable();

        void Disable();

        void ShowPageTurnIndicators();

        void HidePageTurnIndicators();

        void StartBlinkingPageTurnIndicators();

        void StopBlinkingPageTurnIndicators();

        void ChangeParentTo(ISprite parent);

        event EventHandler<ChoicePressEventArgs> TextPressed;

        /// <summary>
        /// The highlight, bold and selectable-phrase methods share one signature: instance defaults
        /// to 1 and ignoreCase to false. To undo a change, pass the same arguments to the matching
        /// UnHighlight, UnBold or Remove method.
        /// </summary>
        void HighlightPhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false);

        void UnHighlightPhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false);

        void UnHighlightAllText(int page);
        
        /// <summary>
        /// Takes a box as well as a page, unlike UnHighlightAllText, which takes only the page.
        /// </summary>
        void ClearHighlights(int page, int box);

        void BoldPhrase(string phrase, int page, int box, int intstance = 1, bool ignoreCase = false);

        void UnBoldPhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false);

        void UnBoldAllText(int page);

        void AddSelectablePhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false);

        void RemoveSelectablePhrase(string phrase, int page, int box, int instance = 1, bool ignoreCase = false);

        void RemoveAllSelectablePhrases(int page);

        /// <summary>
        /// Returns an int page for a BookSegment; MidStartPage and EndStartPage are also exposed as
        /// properties.
        /// </summary>
        int GetStartPage(BookSegment segment);

        void DisplayGlossaryEntryForWord(string glossaryWord);

        void OpenBook();

        List<FindWordInstructionData> GetFindWordInstructionData(int page);
    }
}
