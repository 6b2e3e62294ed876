namespace ValneRex.Framework
{
    /// <summary>
    /// The test variant of the hidden objects template's instruction component.
    /// </summary>
    public interface IHiddenObjectInstructionComponentForTest : IHiddenObjectInstructionComponent, IInstructionComponentForTest
    {
    }
}
