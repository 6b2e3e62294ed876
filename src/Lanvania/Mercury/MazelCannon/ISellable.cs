/*
 * An item with an integer price that can be told it was sold.
 */
namespace Lanvania.Mercury
{
    public interface ISellable
    {
        int Price { get; }
        void Sold();
    }
}
