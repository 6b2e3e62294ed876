/*
 * Abstract base for one comprehension question. The constructor creates a container rectangle with
 * the question text sprite inside it, appends the main idea in bold when one is given, and starts
 * every answer list empty. Subclasses override those lists with live views of their own
 * components. AnswerSelected is backed by a protected field so subclasses can raise it. The
 * container's visibility also serves as the enabled state: EnableQuestion sets it and IsVisible
 * reads it. Dispose releases the container.
 */
using System;
using System.Collections.Generic;

using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.NewsbreakComprehension
{
    public abstract class NewsbreakComprehensionQuestion : IDisposable
    {
        protected const uint QUESTION_FONT_SIZE = 15;
        protected const uint DRAG_TO_ORDER_FONT_SIZE = 14; 
        protected const uint QUESTION_CHOICE_FONT_SIZE = 13;
        protected const double QUESTION_BUFFER = 15;
        protected const FontFamily DEFAULT_FONT = FontFamily.Arial;
        /// <summary>
        /// This is the protected backing field for AnswerSelected, so subclasses can raise the
        /// event. It stays null until a handler is added.
        /// </summary>
        protected EventHandler<Interface.Components.AnswerSelectedEventArgs> _answerSelected;

        /// <summary>
        /// These sprite names are handed to answer components to choose their box and mark images.
        /// </summary>
        protected readonly string BLANK_SPRITE = "blank";

        protected readonly string CORRECT_MARK = "correct_mark";
        protected readonly string INCORRECT_MARK = "incorrect_mark";

        protected readonly string EMPTY_BOX = "empty_box";
        protected readonly string SELECTED_BOX = "selected_box";
        protected readonly string EMPTY_DOT = "empty_dot";
        protected readonly string SELECTED_DOT = "selected_dot";

        protected readonly Color _orderColor = Colors.LightGray;
        /// <summary>
        /// The RGB orange is applied as the answer text highlight colour during layout.
        /// </summary>
        protected readonly Color _orangeHighlightColor = new Color(236, 104, 0);

        protected NewsbreakComprehensionQuestion(NbComprehensionQuestionData questionData, IFactory componentFactory, uint questionWidth, string mainIdea=null)
        {
            QuestionData = questionData;
            ContainerSprite = componentFactory.RectangleFactory.Create();
            var questionText = questionData.QuestionText;
            // Example: text "Why?" with main idea "Rain" becomes "Why?\n\n<b>Main Idea: Rain</b>".
            // The tags are passed to the text sprite as part of the string.
            if (mainIdea != null) questionText += "\n\n<b>Main Idea: " + mainIdea + "</b>";
            QuestionText = componentFactory.TextFactory.Create(questionText, ContainerSprite);
            QuestionText.Width = questionWidth;
            QuestionText.Location = Point.Origin;
            QuestionText.FontFamily = DEFAULT_FONT;
            QuestionText.FontSize = QUESTION_BUFFER;
            // The lists start empty so the properties are never null. Subclasses may override the
            // getters to return other lists.
            AllAnswers = new List<ISprite>();
            CorrectAnswers = new List<int>();
            ResponseAnswers = new List<int>();
            CorrectMarks = new List<ISprite>();
            IncorrectMarks = new List<ISprite>();
        }

        public event EventHandler<Interface.Components.AnswerSelectedEventArgs> AnswerSelected
        {
            add { _answerSelected += value; }
            remove { _answerSelected -= value; }
        }

        public ISprite ContainerSprite { get; private set; }
        public IText QuestionText { get; protected set; }
        public virtual List<ISprite> AllAnswers { get; protected set; }

        public virtual List<ISprite> CorrectMarks { get; private set; }
        public virtual List<ISprite> IncorrectMarks { get; private set; }


        public NbComprehensionQuestionData QuestionData { get; private set; }
        public NewsbreakComprehensionQuestionType ComprehensionQuestionType { get; protected set; }

        public int NumCorrectlyAnswered { get; protected set; }

        public virtual List<int> CorrectAnswers { get; protected set; }
        public virtual List<int> ResponseAnswers { get; protected set; }

        public abstract int GetRemainingResponses();

        public abstract bool IsResponseCorrect();
        public abstract bool GradeResponse();
        public abstract void ForceCorrectAnswers();
        public abstract void HideIncorrectFeedback();
        public abstract void StartFlashingCorrectAnswers();
        public abstract void StopFlashingCorrectAnswers();
        public abstract WaitEvent Download();

        public abstract void Layout();

        /// <summary>
        /// Visibility doubles as enabled state because EnableQuestion only toggles it.
        /// </summary>
        public bool IsVisible()
        {
            return ContainerSprite.Visible;
        }

        public virtual void EnableQuestion(bool enable)
        {
            ContainerSprite.Visible = enable;
        }

        /// <summary>
        /// Only the container is disposed here.
        /// </summary>
        public void Dispose()
        {
            ContainerSprite.Dispose();
        }
    }
}
