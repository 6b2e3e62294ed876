/*
 * Presents a sequencing question in which the learner drags answer texts into order. The
 * constructor numbers each answer by its position in the question data, builds a drag-to-order
 * component below the question text and shuffles it. Any press on the component marks the question
 * as attempted and raises the answer-selected event. Grading, feedback, download and layout are
 * handed to that component, and the expected order is simply 0 to n-1.
 */
namespace SelvoVel.NewsbreakComprehension
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Common;
    using Common.DynamicDataPOCOs;
    using Common.Extensions;
    using Framework;
    using Interface;
    using Interface.Components;
    using Interface.Event;
    using Interface.Factory;
    using Interface.Framework;
    using Interface.Media;
    using Interface.Sprites;

    public class NBC_Sequence : NewsbreakComprehensionQuestion
    {
        private readonly IDragToOrder _dragToOrderComponent;
        private int _answerCount;
        private bool _attempted;

        public NBC_Sequence(NbComprehensionQuestionData questionData, IMediaSet mediaSet, IFactory componentFactory, uint questionWidth, IDragToOrderFactory dragToOrderFactory)
            : base(questionData, componentFactory, questionWidth, null)
        {
            ComprehensionQuestionType = NewsbreakComprehensionQuestionType.Sequence;

            // Each answer is paired with its position in questionData.Answers via _answerCount, so
            // three answers get 0, 1 and 2 and _answerCount ends at 3; ToList runs the lambda now,
            // so the count is final before CorrectAnswers can read it.
            var answers = questionData.Answers.Select(
                answer =>
                {
                    var stringOrderPair = new StringOrderPair(answer, _answerCount);
                    _answerCount++;
                    return stringOrderPair;
                }).ToList();

            // Puts the component 15 pixels below the question text: text at y=40 with height 20
            // gives y=75.
            _dragToOrderComponent = dragToOrderFactory.CreateWithMediaset(mediaSet, CORRECT_MARK, INCORRECT_MARK, answers, QuestionText.Location.AddY((int)(QuestionText.Height + 15d)), questionWidth, 14d, FontFamily.Arial);

            _dragToOrderComponent.ChangeParentTo(ContainerSprite);
            _dragToOrderComponent.TextBackgroundColor = _orderColor;
            _dragToOrderComponent.LineSpacing = 7;
            _dragToOrderComponent.PressBegan += OnAnswerMoved;
            _dragToOrderComponent.Enable();
            // Shuffle only changes the displayed order; each item keeps its CorrectIndex, which
            // the mark lists below sort by.
            _dragToOrderComponent.Shuffle();
        }

        public override List<ISprite> AllAnswers
        {
            get { return _dragToOrderComponent.TextList().OrderBy(x => x.CorrectIndex).Select(x => (ISprite)x.CorrectMarkGraphic).ToList(); }
        }

        public override List<int> CorrectAnswers
        {
            // The answer positions are the correct order, so three answers give [0, 1, 2], which
            // is compared against ResponseAnswers.
            get { return Enumerable.Range(0, _answerCount).ToList(); }
        }

        public override List<int> ResponseAnswers
        {
            get { return _dragToOrderComponent.ReportCurrentOrder(); }
        }

        public override List<ISprite> CorrectMarks
        {
            get { return _dragToOrderComponent.TextList().OrderBy(x => x.CorrectIndex).Select(x => (ISprite)x.CorrectMarkGraphic).ToList(); }
        }

        public override List<ISprite> IncorrectMarks
        {
            get { return _dragToOrderComponent.TextList().OrderBy(x => x.CorrectIndex).Select(x => (ISprite)x.IncorrectMarkGraphic).ToList(); }
        }

        public override int GetRemainingResponses()
        {
            // One response is available until a press sets _attempted.
            return _attempted ? 0 : 1;
        }

        public override bool IsResponseCorrect()
        {
            // Uses the same check as GradeResponse, but with both flags false where GradeResponse
            // passes true.
            return _dragToOrderComponent.CheckAnswers(false, false);
        }

        public override bool GradeResponse()
        {
            // Clearing the flag makes GetRemainingResponses report 1 again after grading.
            _attempted = false;
            return _dragToOrderComponent.CheckAnswers(true, true);
        }

        public override void ForceCorrectAnswers()
        {
            _dragToOrderComponent.ShowOrderFeedback(false);
        }

        public override void HideIncorrectFeedback()
        {
            _dragToOrderComponent.HideIncorrectFeedback();
        }

        public override void StartFlashingCorrectAnswers()
        {
        }

        public override void StopFlashingCorrectAnswers()
        {
        }

        public override WaitEvent Download()
        {
            // Relies on the component also implementing IDownloadable; otherwise the cast throws
            // InvalidCastException.
            return ((IDownloadable)_dragToOrderComponent).Download();
        }

        public override void Layout()
        {
            _dragToOrderComponent.Layout();
        }

        /// <summary>
        /// Subscribed to PressBegan in the constructor, so any press counts as an attempt; the
        /// event is raised with null arguments.
        /// </summary>
        private void OnAnswerMoved(object sender, EventArgs e)
        {
            _attempted = true;
            _answerSelected.RaiseEvent<AnswerSelectedEventArgs>(this, null);
        }
    }
}
