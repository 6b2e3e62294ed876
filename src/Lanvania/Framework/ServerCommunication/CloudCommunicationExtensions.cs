/*
 * Gives the product name the cloud expects: EST becomes "ILE" and every other value keeps its enum
 * name.
 */
using ValneRex.Enum;

namespace Lanvania.Framework.ServerCommunication
{
    public static class CloudCommunicationExtensions
    {
        public static string ToCloudProduct(this Product product)
        {
            return product == Product.EST ? "ILE" : product.ToString();
        }
    }
}
