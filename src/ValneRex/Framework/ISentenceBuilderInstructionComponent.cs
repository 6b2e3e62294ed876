/*
 * An assessment instruction component that can also read the sentence built so far.
 */
using ValneRex.Components;

namespace ValneRex.Framework
{
    public interface ISentenceBuilderInstructionComponent : IAssessmentInstructionComponent
    {
        void ReadSentenceSoFar();
    }
}
