/*
 * Declares a disposable, downloadable glossary card that shows a word, its part of speech, a
 * definition and extra info as four settable texts. SetAndDisplayGlossaryInfo takes a
 * GlossaryEntryData. DisplayCompleted, ReadingStarted and ReadingStopped report display and audio
 * progress. Each pressable element raises its own began, ended and pressed events: word,
 * definition, part of speech, extra info, translate button and close button.
 */
using System;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IGlossaryComponent : IDisposable, IDownloadable
    {
        IText WordText { get; set; }

        IText PartOfSpeechText { get; set; }

        IText DefinitionText { get; set; }

        IText ExtraInfoText { get; set; }

        Point Location { get; set; }

        int ZIndex { get; set; }

        double Width { get; }

        double Height { get; }

        bool IsEnabled { get; }

        bool IsVisible { get; }



        ISprite CloseButton { get; }

        ISprite GlossaryCard { get; }

        /// <summary>
        /// Two card sprites are exposed, one plain and one with an icon, alongside a separate
        /// container sprite.
        /// </summary>
        ISprite GlossaryCardWithIcon { get; }

        ISprite GlossaryContainer { get; }

        event EventHandler<PressEventArgs> GlossaryWordPressBegan;
        event EventHandler<PressEventArgs> GlossaryWordPressEnded;
        event EventHandler<PressEventArgs> GlossaryWordPressed;

        event EventHandler<PressEventArgs> GlossaryDefinitionPressBegan;
        event EventHandler<PressEventArgs> GlossaryDefinitionPressEnded;
        event EventHandler<PressEventArgs> GlossaryDefinitionPressed;

        event EventHandler<PressEventArgs> GlossaryPartOfSpeechPressBegan;
        event EventHandler<PressEventArgs> GlossaryPartOfSpeechPressEnded;
        event EventHandler<PressEventArgs> GlossaryPartOfSpeechPressed;

        event EventHandler<PressEventArgs> ExtraInfoPressBegan;
        event EventHandler<PressEventArgs> ExtraInfoPressEnded;
        event EventHandler<PressEventArgs> ExtraInfoPressed;

        event EventHandler<PressEventArgs> GlossaryTranslateButtonPressBegan;
        event EventHandler<PressEventArgs> GlossaryTranslateButtonPressEnded;
        event EventHandler<PressEventArgs> GlossaryTranslateButtonPressed;

        event EventHandler<PressEventArgs> GlossaryCloseButtonPressBegan;
        event EventHandler<PressEventArgs> GlossaryCloseButtonPressEnded;
        event EventHandler<PressEventArgs> GlossaryCloseButtonPressed;

        /// <summary>
        /// Carries plain EventArgs, unlike the reading events, which carry AudioEventArgs.
        /// </summary>
        event EventHandler<EventArgs> DisplayCompleted;

        event EventHandler<AudioEventArgs> ReadingStarted;

        event EventHandler<AudioEventArgs> ReadingStopped;

        void HideGlossary();

        void EnableGlossary();

        void DisableGlossary();

        void HighlightCloseButton();

        void UnHighlightCloseButton();

        void HighlightTranslateButton();

        void UnHighlightTranslateButton();

        void SetAndDisplayGlossaryInfo(GlossaryEntryData entryData);

        void SetHighlightColor(Color color);

        void StartFlashingCloseButton();

        void StopFlashingCloseButton();

        /// <summary>
        /// All four flags default to false, so a call with no arguments passes false for every
        /// part. Callers name the parts they want highlighted.
        /// </summary>
        void HighlightGlossaryInfo(bool highlightWord = false, bool highlightPartOfSpeech = false, bool highlightDefinition = false, bool highlightExtraDetail = false);

        Point GetRelativePointOfOrigin(Point location, Point screenLocation);

    }
}
