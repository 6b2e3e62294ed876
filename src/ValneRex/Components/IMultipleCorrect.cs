/*
 * Extends multiple choice so that several answers can be selected and graded. It counts answers,
 * correct answers, selections and correct or incorrect selections, and MaxSelected is settable.
 * GradeAnswer marks one index correct or not, by default deselecting it when incorrect.
 * GradeSelectedAnswers by default disables the graded selections.
 */
using System.Collections.Generic;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IMultipleCorrect : IMultipleChoice
    {
        bool SomeCorrect { get; }

        bool AllCorrect { get; }

        bool SomeIncorrect { get; }

        bool NoneIncorrect { get; }

        int NumAnswers { get; }

        int NumCorrect { get; }

        int NumSelected { get; }

        int NumCorrectSelected { get; }

        int NumIncorrectSelected { get; }

        int MaxSelected { get; set; }

        IEnumerable<ISprite> CorrectSprites { get; } // refers to graded sprites

        IEnumerable<ISprite> IncorrectSprites { get; } // refers to graded sprites

        IEnumerable<int> CorrectAnswers();

        IEnumerable<int> SelectedAnswers();

        void SelectAnswer(int index);

        void DeselectAnswer(int index);

        void DeselectAllAnswers();

        void ToggleAnswer(int index);

        bool IsAnswerSelected(int index);

        void GradeAnswer(int index, bool correct, bool deselectIfIncorrect = true);

        void GradeSelectedAnswers(bool disableSelected = true);

        void ClearAnswerGrade(int index);

        void ClearAllAnswerGrades();
    }
}
