/*
 * Supplies the IInstruction player that plays instruction clips and messages.
 */
namespace Lanvania.Mercury
{
    public interface IInstructionFactory
    {
        IInstruction GetInstructionPlayer();
    }
}
