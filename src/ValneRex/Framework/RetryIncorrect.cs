/*
 * Adds no members to InstructionAction; only its type sets it apart.
 */
namespace ValneRex.Framework
{
    public class RetryIncorrect : InstructionAction
    {
    }
}
