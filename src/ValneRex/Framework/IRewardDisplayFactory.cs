
/*
 * Produces an IRewardScreen without taking any inputs.
 */
namespace ValneRex.Framework
{
    public interface IRewardDisplayFactory
    {
        IRewardScreen CreateRewardScreen();
    }
}
