/*
 * Declares a disposable, downloadable multiple-choice component made of a question area and an
 * answer area. Each area has its own location, size, justification and adjustments.
 * LayoutQuestionAndAnswers takes no arguments, so it works from the layout properties already set.
 * Answers are addressed by index for highlighting, flashing, graying and enabling, and
 * AnswerSelected reports a selection. Question parts are looked up by string key.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using Enum = ValneRex.Enum;

namespace ValneRex.Components
{
    public interface IMultipleChoice : IDisposable, IDownloadable, IVisibleComponent
    {
        Enum.Orientation Orientation { get; set; }

        
        /// <summary>
        /// Width and Height are set-only; no getter is declared for either.
        /// </summary>
        double Width { set; }
        double Height { set; }
        
        Enum.Justification QuestionJustification { get; set; }
        Enum.Justification AnswerJustification { get; set; }

        /// <summary>
        /// Rows is unsigned, as are the question box buffer size and both font sizes.
        /// </summary>
        uint Rows { get; set; }
        Point QuestionAreaLocation { get; set; }
        Point AnswerAreaLocation { get; set; }
        double QuestionAreaWidth { get; set; }
        double QuestionAreaHeight { get; set; }
        uint QuestionBoxBufferSize { get; set; }
        Point QuestionBoxAdjustment { get; set; }
        Point QuestionCustomForegroundAdjustment { get; set; }
        Point QuestionCustomBackgroundAdjustment { get; set; }

        Point AnswerBoxAdjustment { get; set; }
        double AnswerAreaWidth { get; set; }
        double AnswerAreaHeight { get; set; }

        /// <summary>
        /// Set the width of the Answer Boxes.
        /// </summary>
        double AnswerBoxWidth { get; set; }

        /// <summary>
        /// Set the height of the Answer Boxes.
        /// </summary>
        double AnswerBoxHeight { get; set; }
        uint TextFontSize { get; set; }
        uint QuestionFontSize { get; set; }
        Color AnswerColor { get; set; }

        IEnumerable<IText> AnswerTexts { get; }
        ISprite QuestionBox { get; }
        IText GetAnswerText(int index);

        void LayoutQuestionAndAnswers();


        void Show();
        void Hide();


        void ShowQuestionPart(string key);

        /// <summary>
        /// Generic over ISprite types, so callers name the sprite type they expect for the key.
        /// </summary>
        T GetQuestionPart<T>(string key) where T : ISprite;
        void ShowQuestionArea();
        void HideQuestionArea();



        void ShowAnswerArea();

        void HideAnswerArea();


        /// <summary>
        /// key defaults to null; returns WaitEvent objects for the media played.
        /// </summary>
        WaitEvent[] PlayQuestionMedia(string key = null);
        

        void HighlightAnswers();
        void UnhighlightAnswers();
        void HighlightAnswer(int index);
        void UnhighlightAnswer(int index);

        void StartFlashingAnswer(int index);
        void StopFlashingAnswer(int index);

        void GrayAnswer(int index);
        void UngrayAnswer(int index);

        void EnableAnswer(int index);
        void EnableAnswers();
        void DisableAnswer(int index);
        void DisableAnswers();

        void EnableQuestionBox();
        void DisableQuestionBox();

        /// <summary>
        /// Returns a single index, while RandomizedOrder returns a list of ints and Answers returns
        /// the answer sprites.
        /// </summary>
        int CorrectAnswer();
        List<int> RandomizedOrder();
        List<ISprite> Answers();


        event EventHandler<AnswerSelectedEventArgs> AnswerSelected;


        event EventHandler<PressEventArgs> QuestionBoxPressed;

        void ChangeParentTo(ISprite parent);
    }
}
