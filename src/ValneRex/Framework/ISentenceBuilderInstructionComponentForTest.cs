namespace ValneRex.Framework
{
    /// <summary>
    /// The test variant of the sentence builder's instruction component.
    /// </summary>
    public interface ISentenceBuilderInstructionComponentForTest : ISentenceBuilderInstructionComponent, IAssessmentInstructionComponentForTest
    {
    }
}
