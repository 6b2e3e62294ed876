/*
 * Chooses a product when constructed and serves the settings of the matching language
 * configuration. The product comes from the "ProductFeature" preference when that value converts
 * to a Product. Otherwise it comes from the "ProductMode" entry of the dynamic data, and the
 * result is saved back to the preference. Spanish selects SpanishConfiguration and any other
 * product EnglishConfiguration; translations, L2, loading-screen and pause-screen names and the
 * global media set all forward to that object. Activity queries map a name to its metadata and
 * then to its single product; NoopProductFeatureInfo supplies default values instead.
 */
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.Tasks;
using QuaviTix.Extensions;
using Lanvania.Framework;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using UnityEngine;

namespace SelvoVel
{
    /// <summary>
    /// Gets the translations for everything that uses the language files for L2 or languages
    /// </summary>
    public class ProductConfigurator : IProductFeatureInfo
    {
        private readonly ProductConfiguration _configuration;
        private readonly IPreferences _preferences;
        private readonly IActivityNameMap _activityNameMap;

        public ProductConfigurator(IDynamicDataProvider dynamicDataProvider, IPreferences preferences, IActivityNameMap activityNameMap)
        {
            _preferences = preferences;
            _activityNameMap = activityNameMap;

            Product product;

            // The cached preference wins; the dynamic data is consulted only when the stored
            // string does not convert to a Product.
            if (!preferences.GetString("ProductFeature").ToEnum(out product))
            {
                product = LoadProductFeature(dynamicDataProvider);
                // The loaded value is written back even when it is Product.None, so later
                // constructions read it from preferences.
                preferences.SetString("ProductFeature", product.ToString());
            }

            ProductFeature = product;

            // Only Spanish has its own configuration; None, All and every other product fall to
            // English.
            switch (product)
            {
                case Product.Spanish:
                    _configuration = new SpanishConfiguration();
                    break;
                default:
                    _configuration = new EnglishConfiguration();
                    break;
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the public method.
        /// </summary>
        Product[] IProductFeatureInfo.ProductsForActivityName(string name)
        {
            return ProductsForActivityName(name);
        }

        public Product ProductFeature { get; private set; }

        private Product LoadProductFeature(IDynamicDataProvider dynamicDataProvider)
        {
            var productFeature = Product.None;

            // The JSON file is loaded only when nothing has been parsed yet, so data that is
            // already present is reused.
            if (dynamicDataProvider.ParsedObjects == null)
            {
                dynamicDataProvider.LoadJsonFile("ProductFeature.json");
            }

            // Only a non-empty string value is converted; a missing key, a null or empty value, or
            // a non-string value leaves Product.None.
            if (dynamicDataProvider.ParsedObjects != null
                && dynamicDataProvider.ParsedObjects.ContainsKey("ProductMode")
                && dynamicDataProvider.ParsedObjects.TryGetValue("ProductMode", out object found)
                && !string.IsNullOrEmpty(found as string))
            {
                found.ToString().ToEnum(out productFeature);
            }

            return productFeature;
        }

        /// <summary>
        /// ProductsForActivity yields at most one product, so this returns Spanish only when that
        /// product is Spanish. Unknown names throw through ProductsForActivityName.
        /// </summary>
        public QuaviTix.Language DefaultLanguageForActivityName(string name)
        {
            return ProductsForActivityName(name).Contains(Product.Spanish)
                ? QuaviTix.Language.Spanish
                : QuaviTix.Language.English;
        }

        public Product[] ProductsForActivityName(string activityName)
        {
            var activityData = _activityNameMap.GetActivityDetailsFromName(activityName);

            if (activityData == null)
            {
                // An unknown name is treated as a caller error rather than as an empty result.
                throw new ArgumentException($"Could not find activity '{activityName}' in activity list. It must be invalid");
            }

            return ProductsForActivity(activityData);
        }

        public Product[] ProductsForActivity(ActivityMetaData activityData)
        {
            // The activity's product is nullable: a value gives a one-element array such as
            // {Spanish}, and null gives an empty array.
            return activityData.ProductFeature != null
                ? new[] {(Product) activityData.ProductFeature}
                : new Product[0];
        }

        public string AlternateProduct
        {
            // Read from preferences on every access, not cached.
            get { return _preferences.GetString("AlternateProduct"); }
        }

        public bool IsActivityInCurrentProduct(ActivityMetaData activity)
        {
            // An activity tagged All matches any current product; an activity with no product
            // matches neither test.
            return activity.ProductFeature == ProductFeature || activity.ProductFeature == Product.All;
        }

        public string Translate(LanguageString key, params object[] formatArgs)
        {
            return _configuration.Translate(key, formatArgs);
        }

        /// <summary>
        /// These members and the rest of this class forward unchanged to the configuration chosen
        /// in the constructor.
        /// </summary>
        public QuaviTix.Language L2 => _configuration.L2;

        public LoadingScreenType LoadingScreenType => _configuration.LoadingScreenType;

        public string EndOfSessionMaterialPath => _configuration.EndOfSessionMaterialPath;

        public string PauseScreenExitTextName => _configuration.PauseScreenExitTextName;

        public string PauseScreenAreYouSureTextName => _configuration.PauseScreenAreYouSureTextName;

        public string PauseScreenYesButtonName => _configuration.PauseScreenYesButtonName;

        public string PauseScreenNoButtonName => _configuration.PauseScreenNoButtonName;

        public string PauseScreenExpandButtonName => _configuration.PauseScreenExpandButtonName;

        public string PauseScreenHideButtonName => _configuration.PauseScreenHideButtonName;

        public string PauseScreenContinueButtonName => _configuration.PauseScreenContinueButtonName;

        public string PauseScreenExitButtonName => _configuration.PauseScreenExitButtonName;

        public string PauseScreenRetryButtonName => _configuration.PauseScreenRetryButtonName;

        public string PauseScreenSendButtonName => _configuration.PauseScreenSendButtonName;

        public string PauseScreenLatencyMonitorButtonName => _configuration.PauseScreenLatencyMonitorButtonName;

        public string PauseScreenTroubleshootName => _configuration.PauseScreenTroubleshootName;

        public Task<IMediaSet> GetGlobalMediaSetForProduct(MediaSetFactory mediaSetFactory)
        {
            return _configuration.GetGlobalMediaSetForProduct(mediaSetFactory);
        }
    }

    /// <summary>
    /// Implementation of IProductFeatureInfo that returns empty/default values
    /// </summary>
    public class NoopProductFeatureInfo : IProductFeatureInfo
    {
        /// <summary>
        /// Nothing assigns these auto-properties, so they keep default(Product) and null.
        /// </summary>
        public Product ProductFeature { get; private set; }

        public Product[] ProductsForActivityName(string name)
        {
            return new Product[0];
        }

        public string AlternateProduct { get; private set; }
    }
}
