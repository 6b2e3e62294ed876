using System;
using ValneRex.Enum;

namespace ValneRex.Attributes
{
    /// <summary>
    /// The product an activity belongs to. Derived activities inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ProductFeatureAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute for the given product.
        /// </summary>
        public ProductFeatureAttribute(Product productFeature)
        {
            ProductFeature = productFeature;
        }

        /// <summary>
        /// The product the activity belongs to.
        /// </summary>
        public Product ProductFeature { get; private set; }
    }
}
