/*
 * Describes the current product, the products tied to an activity name, and an alternate product
 * string.
 */
using ValneRex.Enum;

public interface IProductFeatureInfo
{
    Product ProductFeature { get; }
    Product[] ProductsForActivityName(string name);
    string AlternateProduct { get; }
}
