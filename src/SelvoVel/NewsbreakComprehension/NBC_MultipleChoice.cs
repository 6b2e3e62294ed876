/*
 * Turns the multiple-correct question into a single-answer one. Choosing a different answer first
 * clears every earlier selection and highlight. After the base grading reports a correct response,
 * the first correct index is highlighted. The mark properties swap in dot sprites for the empty
 * and selected states and the blank sprite for both grading marks, so grading shows no tick or
 * cross. Passing a main idea makes the question type SupportingDetail instead of MultipleChoice.
 */
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;

namespace SelvoVel.NewsbreakComprehension
{
    public class NBC_MultipleChoice : NBC_MultipleCorrect
    {
        public NBC_MultipleChoice(NbComprehensionQuestionData questionData, IMediaSet mediaSet, IFactory componentFactory, uint questionWidth, IMultipleCorrectFactory multipleCorrectFactory, string mainIdea=null)
            : base(questionData, mediaSet, componentFactory, questionWidth, multipleCorrectFactory, mainIdea)
        {
            ComprehensionQuestionType = mainIdea == null ? NewsbreakComprehensionQuestionType.MultipleChoice : NewsbreakComprehensionQuestionType.SupportingDetail;
        }

        protected override void SelectAnswer(int index)
        {
            if (index == -1) return;

            // Only a new answer wipes the other selections and highlights. Choosing the answer
            // that is already selected skips the clearing and just selects and highlights it
            // again.
            if (!MultipleCorrectComponent.IsAnswerSelected(index))
            {
                MultipleCorrectComponent.DeselectAllAnswers();
                MultipleCorrectComponent.UnhighlightAnswers();
            }

            MultipleCorrectComponent.SelectAnswer(index);
            MultipleCorrectComponent.HighlightAnswer(index);
        }

        public override bool GradeResponse()
        {
            // The base call disables the selected boxes, grays wrong picks and sets
            // NumCorrectlyAnswered before this method adds its own highlight.
            var result =  base.GradeResponse();
            if (!result) return false;

            // CorrectAnswers is a fresh copy of the component's correct indices. FirstOrDefault
            // gives 0 when that list is empty.
            var correctAnswer = CorrectAnswers.FirstOrDefault();
            MultipleCorrectComponent.HighlightAnswer(correctAnswer);

            return true;
        }

        protected override string BoxMark
        {
            get { return EMPTY_DOT; }
        }

        protected override string BoxSelectedMark
        {
            get { return SELECTED_DOT; }
        }

        protected override string CorrectMark
        {
            get { return BLANK_SPRITE; }
        }

        protected override string IncorrectMark
        {
            get { return BLANK_SPRITE; }
        }
    }
}
