/*
 * An assessment component that holds one question with its answers, plus a separate test question
 * and answers, each placed in rectangle containers. PressAnswer takes an answer number.
 */
using ValneRex.Components.CommonData;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;

namespace ValneRex.Components.MultipleChoiceComponent
{
    public interface IMultipleChoiceComponent : IAssessmentComponent, IDisposable, IDownloadable, ILayoutRequired
    {
        IQuestion Question { get; }
        List<IAnswer> Answers { get; }
        ISprite AssessmentItemsContainer { get; }
        IRectangleSprite TestQuestionContainer { get; }
        IList<IRectangleSprite> TestAnswerContainers { get; }
        IQuestion TestQuestion { get; }
        List<IAnswer> TestAnswers { get; }

        void PressAnswer(int i);
    }
}
