using System;

namespace ValneRex.Factory
{
    /// <summary>
    /// Random numbers from one System.Random, seeded from the clock when made.
    /// </summary>
    public class RandomFactory : IRandomFactory
    {
        private readonly Random _random = new Random();

        public int Next(int max)
        {
            return _random.Next(max);
        }

        public int Next(int min, int max)
        {
            return _random.Next(min, max);
        }

        public double NextDouble()
        {
            return _random.NextDouble();
        }
    }
}
