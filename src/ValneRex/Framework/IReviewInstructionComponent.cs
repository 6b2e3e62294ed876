/*
 * An instruction component with a settable review component and the methods PlayReviewBlock and
 * RetryIncorrect.
 */
using ValneRex.Components;

namespace ValneRex.Framework
{
    public interface IReviewInstructionComponent : IInstructionComponent
    {
        IReviewComponent ReviewComponent { get; set; }

        void PlayReviewBlock();

        void RetryIncorrect();
    }
}
