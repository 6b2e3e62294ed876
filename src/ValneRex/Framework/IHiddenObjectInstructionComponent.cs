/*
 * Declares one call that shows the review objects of a hidden-object instruction.
 */
namespace ValneRex.Framework
{
    public interface IHiddenObjectInstructionComponent
    {
        void ShowReviewObjects();
    }
}
