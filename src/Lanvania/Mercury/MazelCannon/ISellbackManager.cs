/*
 * Reports a sellback value and rate, performs a sale, and signals value changes.
 */
using System;

namespace Lanvania.Mercury
{
    public interface ISellbackManager
    {
        event Action SellbackValueChanged;

        float SellbackRate { get; }
        void Sell();
        int SellbackValue();
    }
}
