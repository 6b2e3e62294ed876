/*
 * Names pattern slots; Top is an alias that shares Shirt's value 0.
 */
namespace Lanvania.Mercury
{
    public enum PatternType
    {
        Shirt,
        Pants,
        Top = Shirt
    }
}
