/*
 * Chooses the activity menu data provider for the current product: the Spanish product gets
 * SpanishActivityMenuDataProvider and any other value gets the default one, and both are built
 * from the same dynamic data provider and activity name map.
 */
using SelvoVel.ActivityMenu;
using SelvoVel.SpanishActivityMenu;
using ValneRex.Enum;
using ValneRex.Framework;

namespace SelvoVel
{
    public class ActivityMenuDataProviderFactory
    {
        private readonly IProductFeatureInfo _productFeatureinfo;
        /// <summary>
        /// Protected so that subclasses overriding Create can build other providers from the same
        /// inputs.
        /// </summary>
        protected readonly IDynamicDataProvider _dynamicDataProvider;
        protected readonly IActivityNameMap _activityNameMap;

        public ActivityMenuDataProviderFactory(IProductFeatureInfo productFeatureinfo, IDynamicDataProvider dynamicDataProvider, IActivityNameMap activityNameMap)
        {
            _productFeatureinfo = productFeatureinfo;
            _dynamicDataProvider = dynamicDataProvider;
            _activityNameMap = activityNameMap;
        }

        /// <summary>
        /// Create a menu data provider that sorts activities in a specific way
        /// </summary>
        public virtual ActivityMenuDataProvider Create()
        {
            // Both returns sit inside the using block, so the ProfilerSample is disposed on either
            // path.
            using (new ProfilerSample("ActivityMenuDataProvider.Create"))
            {
                var productFeature = _productFeatureinfo.ProductFeature;
                switch (productFeature)
                {
                    case Product.Spanish:
                        return new SpanishActivityMenuDataProvider(_dynamicDataProvider, _activityNameMap);
                    default:
                        return new ActivityMenuDataProvider(_dynamicDataProvider, _activityNameMap);
                }
            }
        }
    }
}
