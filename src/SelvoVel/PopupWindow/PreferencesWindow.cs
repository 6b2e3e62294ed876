/*
 * Builds a preferences dialog whose controls are filled from an IPreferences store and laid out in
 * a grid scaled to the given screen size. The constructor places every row in order, each one
 * positioned from the bottom edge of the control above it, so moving or removing a row means
 * re-pointing the Rect of the row that follows. Any setting whose key has a matching "...Override"
 * entry is shown disabled, and a notice label is added when certain of those keys are present.
 * Choosing a product mode swaps the language options through OnProductModeChanged. Controls are
 * public fields or properties so outside code can read their values, and no handler for the Save,
 * ClearPrefs or Clear Logs buttons is attached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Support;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using Uniject;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// Modal window holding one control per preference, with three action buttons beside the
    /// window's close button.
    /// </summary>
    public class PreferencesWindow: Window
    {
        /// <summary>
        /// Used both to seed each control's initial value and, through IsOverridden, to decide
        /// which controls start disabled.
        /// </summary>
        private readonly IPreferences _preferences;

        public Button SaveButton;

        /// <summary>
        /// Unlike the other labels this one is private, so outside code cannot reach it.
        /// </summary>
        private Label EngineLabel;
        public TextField EngineAddress;
        public Button ClearLogsToUpload { get; set; }
        public TextField CloudSiteCode { get; set; }
        public Label CloudSiteCodeLabel { get; set; }
        public Button ClearPreferencesButton { get; set; }
        public Label PersistentDataPath { get; set; }
        public Label PersistentDataLabel { get; set; }

        public Label CachingModeLabel;
        public SelectionList CachingModeList;

        public Label MenuLanguageLabel;
        public SelectionList MenuLanguageList;

        public Label ProductModeLabel;
        public SelectionList ProductModeList;

        public Label AlternateProductLabel;
        public TextField AlternateProduct;

        public Label MenuSupportLabel;
        public SelectionList MenuSupportList;

        /// <summary>
        /// EnableHttps, AdaptiveStreaming and UnitBasedSequencer share one row; DebugLogging sits
        /// on the row beneath them.
        /// </summary>
        public CheckBox EnableHttps;
        public CheckBox DebugLogging;
        public CheckBox UnitBasedSequencer;
        public CheckBox AdaptiveStreaming;
        public Label HeartbeatLabel;
        public TextField HeartbeatTextField;

        public Label SequenceLabel;
        public TextField SequenceTextField;

        public Label OverrideText;

        public PreferencesWindow(IPreferences preferences, Rect screenRect, float screenWidth, float screenHeight, IApplication application)
        {
            _preferences = preferences;
            // Layout uses a 10% margin on each side. For a 1000x800 screen: scrollOffset 100,
            // adjWidth 800; screenTopOffset 80, adjHeight 640; labelWidth (800-8)*.2 = 158.4,
            // itemWidth (800-12)*.8 = 630.4, itemHeight (640-8)*.1 = 63.2, and the first row
            // starts at yoffset 40.
            var scrollOffset = screenWidth / 10;
            var offsetWidth = screenWidth - scrollOffset;
            var screenTopOffset = screenHeight / 10;
            var screenBottomOffset = screenHeight - screenTopOffset; 
            var adjWidth = offsetWidth - scrollOffset;
            var adjHeight = screenBottomOffset - screenTopOffset;
            const float buffer = 4f;
            float yoffset = screenTopOffset/2f;
            float labelWidth = (adjWidth - 2 * buffer) * .2f;
            float itemWidth = (adjWidth - 3 * buffer) * .8f;
            float itemHeight = (adjHeight - 2 * buffer) * .1f;

            // The window origin is offset by screenRect, so it is placed inside the supplied
            // screen area rather than at absolute coordinates.
            Rect = new Rect(scrollOffset + screenRect.Left, screenTopOffset + screenRect.Top, adjWidth, adjHeight);
            // The close button must exist before the other buttons, because Save, ClearPrefs and
            // Clear Logs copy its width, height and Y.
            CloseButton = CloseButton(Rect);
            Content = new GuiContent {Text = "Preferences"};

            // Engine
            EngineLabel = new Label
            {
                Content = new GuiContent {Text = "Engine Address"}, 
                Rect = new Rect(buffer, yoffset, labelWidth, itemHeight/2), 
                Enabled = true,
            };
            Children.Add(EngineLabel);

            EngineAddress = new TextField
            {
                Text = _preferences.GetString("EngineAddress_sync"), 
                Rect = new Rect(EngineLabel.Rect.Right + buffer, EngineLabel.Rect.Y, itemWidth, itemHeight / 2), 
                Enabled = true, 
            };
            Children.Add(EngineAddress);

            CloudSiteCodeLabel = new Label
            {
                Content = new GuiContent {Text = "Cloud Site Code"}, 
                Rect = new Rect(buffer, EngineAddress.Rect.Bottom, labelWidth, itemHeight/2), 
                Enabled = true,
            };
            Children.Add(CloudSiteCodeLabel);

            CloudSiteCode = new TextField
            {
                Text = _preferences.GetString("CloudSiteCode_sync"), 
                Rect = new Rect(CloudSiteCodeLabel.Rect.Right + buffer, CloudSiteCodeLabel.Rect.Y, itemWidth, itemHeight/2),
                Enabled = true,
            };
            Children.Add(CloudSiteCode);

            // if client settings file is found to be overriding, disable engine address and cloud site code
            if (IsOverridden("EngineAddress_sync") || IsOverridden("CloudSiteCode_sync"))
            {
                // Both fields are disabled together even when only one of the two keys is
                // overridden.
                EngineAddress.Enabled = false;
                CloudSiteCode.Enabled = false;
            }

            // Caching Mode
            CachingModeLabel = new Label
            {
                Content = new GuiContent {Text = "Caching Mode"}, 
                Rect = new Rect(buffer, CloudSiteCodeLabel.Rect.Bottom + buffer, labelWidth, itemHeight / 2), 
                Enabled = true,
            };
            Children.Add(CachingModeLabel);

            CachingMode mode;
            // A missing or unparsable stored value makes ToEnum fail, so the list falls back to
            // CacheAsYouGo.
            if (!_preferences.GetString("CachingMode").ToEnum(out mode))
            {
                mode = CachingMode.CacheAsYouGo;
            }
            // SelectedIndex is the enum's numeric value, so it lands on the right row only while
            // GetCachingOptions lists the modes in the same order as their values.
            CachingModeList = new SelectionList(GetCachingOptions())
            {
                Rect = new Rect(CachingModeLabel.Rect.Right + buffer, CachingModeLabel.Rect.Y, itemWidth , itemHeight / 2),
                Enabled = !IsOverridden("CachingMode"),
                Columns = 3,
                SelectedIndex = (int)mode
            };
            Children.Add(CachingModeList);

            // Menu Language
            MenuLanguageLabel = new Label
            {
                Content = new GuiContent {Text = "Menu Language"}, 
                Rect = new Rect(buffer, CachingModeLabel.Rect.Bottom + buffer, labelWidth, itemHeight), 
                Enabled = true,
            };
            Children.Add(MenuLanguageLabel);

            Product product;
            // The product defaults to English when none is stored; it drives both the language
            // filter and the product list selection below.
            if (!_preferences.GetString("ProductFeature").ToEnum(out product))
            {
                product = Product.English;
            }

            Language language;
            // This preference is stored as an English language name regardless of the product; the options
            // are filtered by product to a subset of languages, and matching by short name lets saved
            // language options be selected appropriately for Spanish products.
            if (!_preferences.GetString("MenuModeStudentL1").ToEnum(out language))
            {
                language = Language.English;
            }
            // The short friendly name is the match key for the selection below, because the option
            // list is sorted by name and filtered by product, so positions do not follow enum
            // values.
            var strSavedStudentL1 = language.ToShortFriendlyName();

            var optionsList = GetLanguageOptions(product);

            // The list sits beside the label at the caching row's bottom plus buffer and is twice
            // itemHeight tall, giving the four-column grid room to wrap the full language set.
            MenuLanguageList = new SelectionList(optionsList)
            {
                Name = "LanguageSelectionList",
                Rect = new Rect(MenuLanguageLabel.Rect.Right + buffer, CachingModeLabel.Rect.Bottom + buffer, itemWidth, itemHeight * 2),
                Enabled = true,
                Columns = 4,
                SelectedIndex = optionsList.IndexOf(x => x.Item2.Equals(strSavedStudentL1))
            };


            Children.Add(MenuLanguageList);

            // Product Mode
            ProductModeLabel = new Label
            {
                Content = new GuiContent {Text = "Product Mode"},
                Rect = new Rect(buffer, MenuLanguageList.Rect.Bottom + buffer, labelWidth, itemHeight*2),
                Enabled = true,
            };
            Children.Add(ProductModeLabel);

            var productOptions = GetProductModes();

            // SelectedIndex uses the Product value directly, relying on GetProductModes listing
            // English then Spanish in enum order.
            ProductModeList = new SelectionList(productOptions)
            {
                Name = "ProductSelectionList",
                Rect = new Rect(ProductModeLabel.Rect.Right + buffer, ProductModeLabel.Rect.Y, itemWidth, itemHeight / 2),
                Enabled = true,
                Columns = 2,
                SelectedIndex = (int)product
            };
            // The handler is attached after MenuLanguageList is built because it rewrites that
            // list's options and selection.
            ProductModeList.SelectionChanged += OnProductModeChanged;
            Children.Add(ProductModeList);

            // Other Product Pk
            AlternateProductLabel = new Label
            {
                Content = new GuiContent {Text = "Other Product"},
                Rect = new Rect(buffer, ProductModeList.Rect.Bottom + buffer, labelWidth, itemHeight),
                Enabled = true,
            };
            Children.Add(AlternateProductLabel);

            // The Other Product value is kept as free text and is not checked against the product
            // modes.
            AlternateProduct = new TextField
            {
                Text = _preferences.GetString("AlternateProduct"),
                Rect = new Rect(AlternateProductLabel.Rect.Right + buffer, AlternateProductLabel.Rect.Y, itemWidth, itemHeight / 2),
                Enabled = true,
            };
            Children.Add(AlternateProduct);

            // Menu Support
            MenuSupportLabel = new Label
            {
                Content = new GuiContent {Text = "Menu Support"}, 
                Rect = new Rect(buffer, AlternateProduct.Rect.Bottom + buffer, labelWidth, itemHeight),
                Enabled = true,
            };
            Children.Add(MenuSupportLabel);

            LanguageSupportOptions option;
            // Defaults to L1Fade when the stored value is missing or unparsable. The index below
            // is again the enum value, matching the Immersion, AutotranslateFade, L1Fade order of
            // GetLanguageSupportOptions.
            if (! _preferences.GetString("MenuModeStudentLanguageSupportOptions").ToEnum(out option)) 
            {
                option = LanguageSupportOptions.L1Fade;
            }
            MenuSupportList = new SelectionList(GetLanguageSupportOptions())
            {
                Rect = new Rect(MenuSupportLabel.Rect.Right + buffer, MenuSupportLabel.Rect.Y, itemWidth, itemHeight / 2),
                Enabled = true, 
                Columns = 3,
                SelectedIndex = (int)option
            };
            Children.Add(MenuSupportList);

			
			// Heartbeat length
			HeartbeatLabel = new Label
			{
				Content = new GuiContent {Text = "Heartbeat (sec)"},
				Rect = new Rect(buffer, MenuSupportList.Rect.Bottom + buffer, labelWidth, itemHeight),
				Enabled = true,
			};
			Children.Add(HeartbeatLabel);

			// The heartbeat interval is shown as raw text; no parsing or range check happens here.
			HeartbeatTextField = new TextField
			{
				Text = _preferences.GetString("HeartbeatInterval"),
				Rect = new Rect(HeartbeatLabel.Rect.Right + buffer, HeartbeatLabel.Rect.Y, itemWidth, itemHeight / 2),
				Enabled = true,
			};
			Children.Add(HeartbeatTextField);


            SequenceLabel = new Label
            {
                Content = new GuiContent { Text = "Sequence" },
                Rect = new Rect(buffer, HeartbeatTextField.Rect.Bottom + buffer, labelWidth, itemHeight),
                Enabled = true,
            };
            Children.Add(SequenceLabel);

            // Sequence is likewise shown as raw stored text.
            SequenceTextField = new TextField
            {
                Text = _preferences.GetString("Sequence"),
                Rect = new Rect(SequenceLabel.Rect.Right + buffer, SequenceLabel.Rect.Y, itemWidth, itemHeight / 2),
                Enabled = true,
            };
            Children.Add(SequenceTextField);
			

            // The checkbox is wider than a label by 40 so its caption fits. Checked is set after
            // construction from the stored boolean.
            EnableHttps = new CheckBox("Enable HTTPS")
            {
                Rect = new Rect(buffer, SequenceTextField.Rect.Bottom + buffer, (labelWidth + 40), itemHeight / 2),
                Enabled = !IsOverridden("EnableHttps")
            };

            EnableHttps.Checked = _preferences.GetBoolean("EnableHttps");
            Children.Add(EnableHttps);

            // The control is named DebugLogging but is captioned as sending logs to the server; it
            // reads the "DebugLogging" key and its override.
            DebugLogging = new CheckBox("Send logs to server")
            {
                Rect = new Rect(buffer, EnableHttps.Rect.Bottom + buffer, (labelWidth + 40), itemHeight / 2),
                Enabled = !IsOverridden("DebugLogging")
            };

            DebugLogging.Checked = _preferences.GetBoolean("DebugLogging");

            
            Children.Add(DebugLogging);

            // Sits to the right of EnableHttps on the same row and uses the "_sync" key for both
            // its value and its override check.
            AdaptiveStreaming = new CheckBox("Adaptive Streaming")
            {
                Rect = new Rect(EnableHttps.Rect.Right + buffer, EnableHttps.Rect.Top, (labelWidth + 40), itemHeight / 2),
                Enabled = !IsOverridden("AdaptiveStreamingEnabled_sync"),
            };

            AdaptiveStreaming.Checked = _preferences.GetBoolean("AdaptiveStreamingEnabled_sync");
            
            Children.Add(AdaptiveStreaming);

            // The control reads the "UseUnitBasedSequence" key and has no override check, so it is
            // always editable.
            UnitBasedSequencer = new CheckBox("Use Unit Based Sequencer")
            {
                Rect = new Rect(AdaptiveStreaming.Rect.Right + buffer, EnableHttps.Rect.Top, (labelWidth + 90), itemHeight / 2),
                Enabled = true
            };

            UnitBasedSequencer.Checked = _preferences.GetBoolean("UseUnitBasedSequence");
            Children.Add(UnitBasedSequencer);

            // Placed under DebugLogging, the lowest checkbox, so it clears both checkbox rows.
            PersistentDataLabel = new Label
            {
                Content = new GuiContent {Text = "Persistent Data Path:"},
				Rect = new Rect(buffer, DebugLogging.Rect.Bottom + buffer, labelWidth, itemHeight),
                Enabled = true,
            };
            Children.Add(PersistentDataLabel);

            // Read-only display of the application's persistent data path; it is not a stored
            // preference.
            PersistentDataPath = new Label
            {
                Content = new GuiContent {Text = application.PersistentDataPath },
                Rect = new Rect(PersistentDataLabel.Rect.Right + buffer, PersistentDataLabel.Rect.Top, itemWidth, itemHeight),
                Enabled = true,
            };
            Children.Add(PersistentDataPath);
            
            // Save Settings
            SaveButton = new Button()
            {
                Name = "SaveButton",
                Content = new GuiContent {Text = "Save"},
                Rect = new Rect(CloseButton.Rect.Left - CloseButton.Rect.Width, CloseButton.Rect.Y, CloseButton.Rect.Width, CloseButton.Rect.Height),
                Enabled = true,
            };
            // Save sits immediately left of the close button, with the same size and Y.
            Children.Add(SaveButton);

            // clear prefs
            ClearPreferencesButton = new Button()
            {
                Name = "ClearPreferencesButton", 
                Content = new GuiContent { Text = "ClearPrefs" }, 
                Rect = new Rect(buffer, CloseButton.Rect.Y, CloseButton.Rect.Width, CloseButton.Rect.Height), 
                Enabled = true
                
            };
            // ClearPrefs is pinned to the window's left edge on the close button's row.
            Children.Add(ClearPreferencesButton);

            ClearLogsToUpload = new Button()
            {
                Name = "ClearLogsButton", 
                Content = new GuiContent {Text = "Clear Logs"},
                Rect = new Rect(ClearPreferencesButton.Rect.Right + buffer, ClearPreferencesButton.Rect.Y, CloseButton.Rect.Width, CloseButton.Rect.Height),
                Enabled = true
            };
            // Clear Logs follows ClearPrefs to the right, using the close button's size.
            Children.Add(ClearLogsToUpload);
            // Only these four keys trigger the notice. When none is present, OverrideText is never
            // created and stays null, so callers must check it before use.
            if (IsOverridden("EngineAddress_sync") || IsOverridden("CloudSiteCode_sync")
                || IsOverridden("CachingMode") || IsOverridden("DebugLogging"))
            {
                OverrideText = new Label
                {
                    Content = new GuiContent {Text = "Some settings have been disabled due to client settings configuration file."}, 
                    Rect = new Rect(EnableHttps.Rect.Right + buffer, EnableHttps.Rect.Top, itemWidth, itemHeight),
                    Enabled = true
                };

                Children.Add(OverrideText);
            }
            
        }

        /// <summary>
        /// Item1 is the boxed enum value and Item2 the caption. The order must follow CachingMode's
        /// numeric values, because the constructor selects by casting the mode to int.
        /// </summary>
        public static List<Tuple<object, string>> GetCachingOptions()
        {
            return new List<Tuple<object, string>>
            {
                new Tuple<object, string>(CachingMode.Stream, "Streaming"),
                new Tuple<object, string>(CachingMode.CacheAsYouGo, "Cache as you go"),
                new Tuple<object, string>(CachingMode.PreCacheAll, "Pre-cache all media")
            };
        }

        /// <summary>
        /// The captions are just the enum names. The order must match Product values for the same
        /// index reason as the caching list.
        /// </summary>
        private List<Tuple<object, string>> GetProductModes()
        {
            return new List<Tuple<object, string>>
            {
                new Tuple<object, string>(Product.English, Product.English.ToString()),
                new Tuple<object, string>(Product.Spanish, Product.Spanish.ToString())
            };
        }

        /// <summary>
        /// English, and any product not matched below, gets every Language name; Spanish gets only
        /// English and Spanish. Names are sorted as enum names, not as displayed captions, so index
        /// positions never follow enum values.
        /// </summary>
        public static List<Tuple<object, string>> GetLanguageOptions(Product product)
        {
            List<string> languageNames;
            switch (product)
            {
                case Product.English:
                default:
                    languageNames = System.Enum.GetNames(typeof(Language)).ToList();
                    break;
                case Product.Spanish:
                    languageNames = new List<string> {Language.English.ToString(), Language.Spanish.ToString()};
                    break;
            }

            // sort the languages by string value
            languageNames.Sort();
            
            var languageOptions = new List<Tuple<object, string>>();

            // Each name is turned back into a Language so Item1 holds the enum and Item2 the short
            // friendly name that the constructor matches against.
            foreach (var l in languageNames)    
            {
                Language language;
                l.ToEnum(out language);
                languageOptions.Add(new Tuple<object, string>(language, language.ToShortFriendlyName()));
            }
            return languageOptions;
        }


        public static List<Tuple<object, string>> GetLanguageSupportOptions()
        {
            return new List<Tuple<object, string>>
            {
                new Tuple<object, string>(LanguageSupportOptions.Immersion, "Immersion"), 
                new Tuple<object, string>(LanguageSupportOptions.AutotranslateFade, "Autotranslate Fade"), 
                new Tuple<object, string>(LanguageSupportOptions.L1Fade, "L1 Fade"), 
            };
        }

        /// <summary>
        /// Reads the chosen Product from Item1 of the selected option, replaces the language
        /// options, and picks a default language. Any previously saved language is discarded.
        /// </summary>
        public void OnProductModeChanged(object sender, PopupWindowSelectionChangedEventArgs args)
        {
            var product = (Product)ProductModeList.Options[args.SelectedIndex].Item1;
            MenuLanguageList.Options = GetLanguageOptions(product);

            switch (product)
            {
                case Product.English:
                default:
                    // Matching is done on integer enum values rather than on caption text, so it
                    // does not depend on list position.
                    MenuLanguageList.SelectedIndex = MenuLanguageList.Options.IndexOf(opt => (int)opt.Item1 == (int)Language.English);
                    break;
                case Product.Spanish:
                    // For Spanish the options are English then Spanish after sorting, so this
                    // selects index 1.
                    MenuLanguageList.SelectedIndex = MenuLanguageList.Options.IndexOf(opt => (int)opt.Item1 == (int)Language.Spanish);
                    break;
            }
        }

        /// <summary>
        /// A setting counts as overridden when "&lt;key&gt;Override" exists at all; for example,
        /// "CachingMode" checks "CachingModeOverride". The stored value of that key is not read.
        /// </summary>
        private bool IsOverridden(string key)
        {
            return _preferences.HasKey(key + "Override");
        }

        public void Reset()
        {
        }
    }
}
