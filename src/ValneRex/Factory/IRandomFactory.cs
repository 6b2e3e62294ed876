/*
 * Declares random integers with only an upper bound or with both bounds, and a random double.
 */
namespace ValneRex.Factory
{
    public interface IRandomFactory
    {
    	int Next(int max);
		int Next(int min, int max);
		double NextDouble();
    }
}
