/*
 * A Spanish edition of the activity menu that can switch its visible text and icons between
 * English and Spanish while the menu is open. Pressing the sidebar language icon calls
 * SetTextToSpanish, which matches each on-screen text against the current display item's children
 * and grandchildren and swaps in their Spanish or English strings. Icon graphics are swapped by
 * toggling visibility between English sprites and Spanish sprites added in DownloadIcons. The
 * chosen language is kept in the session variable "EnglishOrSpanish", so InitializeInterface and
 * PrepareView can restore it when the menu is built again.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SelvoVel.ActivityMenu;
using SelvoVel.Framework;
using QuaviTix;
using Lanvania.Framework;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.SpanishActivityMenu
{
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Show)]
    public class SpanishActivityMenu : ActivityMenu.ActivityMenu
    {
        /// <summary>
        /// Label text shown under the language icon: it names the language the button switches to,
        /// so "Eng" appears while Spanish is active.
        /// </summary>
        private const string English = "Eng";
        private const string Spanish = "Esp";
        /// <summary>
        /// Activity-type labels longer than this many characters are placed at LongActivityTypeY
        /// rather than NormalActivityTypeY, both here and in ActivitySectionToggle.
        /// </summary>
        private const int NumCharsInLongActivityType = 13;
        private const int LongActivityTypeY = -40;
        private const int NormalActivityTypeY = -20;

        private IText _spanishEnglishText;
        private IGraphic _sidebarSpanishEnglishIcon;
        /// <summary>
        /// True while Spanish is shown; the field's default of false means English until the
        /// session variable or a button press says otherwise.
        /// </summary>
        private bool _spanishOrEnglish;
        /// <summary>
        /// White bar across the top of the main screen; it is created in InitializeInterface, so
        /// HandleBackgroundCreation needs that call to have run first.
        /// </summary>
        private IRectangleSprite _mainScreenTopBar;

        public SpanishActivityMenu(ActivityDependencies dependencies, IProtectedKeysManager protectedKeysManager,
             IPreferences preferences, ITeacherSessionData teacherSessionData,
             ActivitySpecificDataBuilder activitySpecificDataBuilder, ICloudDetector cloudDetector,
             ICloudSiteCodeProvider cloudSiteCodeProvider, IActivityNameMap activityNameMap)
            : base(dependencies, protectedKeysManager, preferences, teacherSessionData, activitySpecificDataBuilder,
             cloudDetector, cloudSiteCodeProvider, activityNameMap) { }

        protected override void Init()
        {
            // Replaces the menu data with a Spanish-aware provider, so display items can be the
            // Spanish submenu and activity types that the toggles below cast to.
            _activityMenuData = new SpanishActivityMenuDataProvider(DynamicDataProvider, _activityNameMap);

            // The state manager waits until media from the "ActivityMenu" set is added, so the
            // shared menu graphics load before the interface is built.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("ActivityMenu"));
        }

        protected override void DownloadInterface()
        {
            DownloadMenuBars();

            // The language-switch icon is created here but only placed, wired and enabled in
            // InitializeInterface.
            _sidebarSpanishEnglishIcon = InitializeGraphic("icon_switchLanguage", _sidebar);
        }

        protected override void HideSidebarIcons()
        {
            // Reports and museum are hidden for this product; the base call then handles the
            // remaining sidebar icons.
            _sidebarReportsButton.Visible = false;
            _sidebarMuseumButton.Visible = false;

            base.HideSidebarIcons();
        }

        protected override void HandleBackgroundCreation(string menuBackground)
        {
            base.HandleBackgroundCreation(menuBackground);

            // The top bar is shown and enabled only on the plain "background" screen; every other
            // background hides and disables it.
            if (menuBackground == "background")
            {
                _mainScreenTopBar.Visible = true;
                _mainScreenTopBar.Enable();
            }
            else
            {
                _mainScreenTopBar.Visible = false;
                _mainScreenTopBar.Disable();
            }
        }

        protected override void InitializeInterface()
        {
            InitializeMenuBars();
            HideSidebarIcons();

            // Z-index 100 keeps the icon and its label above the top bar, which uses 99.
            _sidebarSpanishEnglishIcon.ZIndex = 100;
            _sidebarSpanishEnglishIcon.Enable();
            _sidebarSpanishEnglishIcon.Pressed += SpanishIsPressed;
            // Centred horizontally in the sidebar at a fixed y of 169; the label below is
            // positioned from this icon's Y and Height, so the icon must be placed first.
            _sidebarSpanishEnglishIcon.Location = new Point((_sidebarWidth - _sidebarSpanishEnglishIcon.Width) / 2, 169);

            // Starts as "Esp", which is correct for the default English state when no session
            // variable exists yet.
            _spanishEnglishText = InitializeText(Spanish, _sidebar);
            _spanishEnglishText.ZIndex = 100;
            _spanishEnglishText.TextAlignment = TextAlignment.Center;
            _spanishEnglishText.FontSize = 15;
            _spanishEnglishText.SetColor(Colors.White);
            _spanishEnglishText.BoldAllText();

            _mainScreenTopBar = InitializeRectangleSprite(new Rect(52, 0, 727, 38));
            _mainScreenTopBar.SetColor(Colors.White);
            _mainScreenTopBar.ZIndex = 99;

            // Restores the language chosen earlier in the session, so a rebuilt menu keeps the
            // same label and loading text.
            if (SessionVariables.ContainsKey("EnglishOrSpanish"))
            {
                // The stored value has the same meaning as _spanishOrEnglish: true means Spanish.
                bool englishOrSpanish = (bool) GetSessionVariable("EnglishOrSpanish");
                _spanishOrEnglish = englishOrSpanish;

                if (_spanishOrEnglish) 
                {
                    _spanishEnglishText.SetText(English);
                    _loadingIndicator.SetText("Cargando");
                }
                else
                {
                    _spanishEnglishText.SetText(Spanish);
                    _loadingIndicator.SetText("Loading");
                }
            }

            // Placed after the text is set so its width is final, then centred below the icon.
            _spanishEnglishText.Location = new Point((_sidebarWidth - _spanishEnglishText.Width) / 2, _sidebarSpanishEnglishIcon.Y + _sidebarSpanishEnglishIcon.Height);
        }

        protected override void HandleActivityType(IText text, int i)
        {
            // Only the text at index 1 gets this vertical placement. For example, a 15-character
            // type is longer than 13, so its Y becomes -40 and it wraps downward; a 10-character
            // type gets -20.
            if (i == 1)
            {
                if (text.GetText().Length > NumCharsInLongActivityType)
                {
                    // some activity names are too long and wrap in this case
                    // we have to move the activity down
                    text.Y = LongActivityTypeY;
                }
                else
                {
                    text.Y = NormalActivityTypeY;
                }
            }
        }

        /// <summary>
        /// Flips the language. Each branch updates the state flag, the button label and the loading
        /// text together, so the three stay consistent.
        /// </summary>
        private void SpanishIsPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (!_spanishOrEnglish)
            {
                SetTextToSpanish(true);

                _spanishOrEnglish = true;
                _spanishEnglishText.SetText(English);
                _loadingIndicator.SetText("Cargando");
            }
            else
            {
                SetTextToSpanish(false);

                _spanishOrEnglish = false;
                _spanishEnglishText.SetText(Spanish);
                _loadingIndicator.SetText("Loading");
            }
            
            // The label is centred again because "Eng" and "Esp" can differ in width.
            _spanishEnglishText.X = (_sidebarWidth - _spanishEnglishText.Width) / 2;
            // Stored so InitializeInterface and PrepareView can restore the choice on later menu
            // builds.
            SessionVariables["EnglishOrSpanish"] = _spanishOrEnglish;
        }

        /// <summary>
        /// Applies the language to the header, the placed icons and every menu icon. true switches
        /// to Spanish and false switches back. Matching relies on the exact current text, so an
        /// item only changes if it is showing the other language's string.
        /// </summary>
        private void SetTextToSpanish(bool setting)
        {
            // The header is changed only when the current item is a Spanish submenu; otherwise
            // only the icons are toggled.
            var submenu = CurrentDisplayItem as SpanishActivityMenu_SubMenu;

            if (submenu != null)
            {
                if (setting == true)
                {
                    // The header is tried against the Title first and then the DisplayText. Once
                    // one matches and is replaced, the second check usually no longer matches.
                    if (Header.GetText() == submenu.Title)
                    {
                        // Empty Spanish strings are skipped, so an untranslated header stays in
                        // English.
                        if (!string.IsNullOrEmpty(submenu.SpanishTitle))
                            Header.SetText(submenu.SpanishTitle);
                    }
                    if (Header.GetText() == submenu.DisplayText)
                    {
                        if (!string.IsNullOrEmpty(submenu.DisplayTextSpanish))
                            Header.SetText(submenu.DisplayTextSpanish);
                    }
                }
                else
                {
                    // When switching back, no empty check is needed: an empty Spanish value only
                    // matches an empty header, and the header is then set to the English value.
                    if (Header.GetText() == submenu.SpanishTitle)
                        Header.SetText(submenu.Title);

                    if (Header.GetText() == submenu.DisplayTextSpanish)
                        Header.SetText(submenu.DisplayText);
                }
            }

            SetMainIconsToggle(setting);

            // Each icon is cast to both types; each toggle ignores null, so an icon is handled by
            // whichever toggle matches its type.
            foreach (ActivityMenuItem icon in Icons)
            {
                var activitySection = icon as ActivitySection;
                ActivitySectionToggle(activitySection, setting);

                var lesson = icon as LessonItem;
                LessonItemToggle(lesson, setting);
            }
        }

        /// <summary>
        /// Translates an activity section's headings and the labels of its activities. Headings are
        /// matched against the subheadings of the current item's children. Activity labels are
        /// matched against activity instances one level deeper, among the children's children.
        /// </summary>
        private void ActivitySectionToggle(ActivitySection icon, bool setting)
        {
            ActivitySection activitySection = icon;
            if (activitySection != null)
            {
                foreach (IText text in activitySection.Texts)
                {
                    IText activitySectionText = text;

                    // Every child is checked for each text. After a text is replaced it usually
                    // stops matching English values, so in practice the first matching child
                    // decides the translation.
                    foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
                    {
                        ActivityMenu_DisplayItem subMenuChild = child;
                        var subMenuChildSpanishActivityTile = subMenuChild as SpanishActivityMenu_SubMenu;
                        if (subMenuChildSpanishActivityTile != null)
                        {
                            if (setting == true)
                            {
                                if (subMenuChildSpanishActivityTile.Subheading == activitySectionText.GetText())
                                {
                                    if (!string.IsNullOrEmpty(subMenuChildSpanishActivityTile.SubHeadingSpanish))
                                        activitySectionText.SetText(subMenuChildSpanishActivityTile.SubHeadingSpanish);
                                }
                            }
                            else
                            {
                                // Matching on the Spanish text means only labels currently showing
                                // Spanish are reverted.
                                if (subMenuChildSpanishActivityTile.SubHeadingSpanish == activitySectionText.GetText())
                                    activitySectionText.SetText(subMenuChildSpanishActivityTile.Subheading);
                            }
                        }
                    }
                }

                foreach (LessonItem activity in activitySection.Activities)
                {
                    foreach (IText text in activity.Texts)
                    {
                        IText lessonText = text;

                        foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
                        {
                            ActivityMenu_DisplayItem activityMenuDisplayItem = child;
                            foreach (ActivityMenu_DisplayItem child2 in activityMenuDisplayItem.Children)
                            {
                                // Only activity instances of the Spanish type carry the Spanish
                                // display text and activity type used below.
                                var activity2 = child2 as SpanishActivityMenu_ActivityInstance;
                                if (activity2 != null)
                                {
                                    if (setting == true)
                                    {
                                        // The display-text check runs first. The activity-type
                                        // check then compares against the possibly updated text,
                                        // so one label can be changed by at most one of the two in
                                        // most cases.
                                        if (child2.DisplayText == lessonText.GetText())
                                        {
                                            if (!string.IsNullOrEmpty(activity2.DisplayTextSpanish))
                                                lessonText.SetText(activity2.DisplayTextSpanish);
                                        }

                                        // Activity types are shown in upper case, so the
                                        // comparison upper-cases the stored type. For example, a
                                        // stored type "Lectura" matches a label "LECTURA".
                                        if (activity2.ActivityType != null
                                            && activity2.ActivityType.ToUpper() == lessonText.GetText())
                                        {
                                            if (!string.IsNullOrEmpty(activity2.ActivityTypeSpanish))
                                            {
                                                // The replacement is also upper-cased so it matches
                                                // the English-direction check at 282 when switching
                                                // back.
                                                lessonText.SetText(activity2.ActivityTypeSpanish.ToUpper());

                                                // Repeats the placement from HandleActivityType,
                                                // because the translated type can cross the
                                                // 13-character limit when the original did not.
                                                if (lessonText.GetText().Length > NumCharsInLongActivityType)
                                                {
                                                    // some activity names are too long and wrap in this case
                                                    // we have to move the activity down
                                                    lessonText.Y = LongActivityTypeY;
                                                }
                                                else
                                                {
                                                    lessonText.Y = NormalActivityTypeY;
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        if (activity2.DisplayTextSpanish == lessonText.GetText())
                                            lessonText.SetText(child2.DisplayText);

                                        // Null Spanish types are skipped here; the English
                                        // ActivityType is then upper-cased and must be non-null
                                        // for a label that came from this path.
                                        if (activity2.ActivityTypeSpanish != null &&
                                            activity2.ActivityTypeSpanish.ToUpper() == lessonText.GetText())
                                        {
                                            lessonText.SetText(activity2.ActivityType.ToUpper());

                                            if (lessonText.GetText().Length > NumCharsInLongActivityType)
                                            {
                                                // some activity names are too long and wrap in this case
                                                // we have to move the activity down
                                                lessonText.Y = LongActivityTypeY;
                                            }
                                            else
                                            {
                                                lessonText.Y = NormalActivityTypeY;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles one lesson tile. It shows either the Spanish sprite added under its background
        /// in DownloadIcons or its English Icon, then translates its texts against the current
        /// item's submenu children.
        /// </summary>
        private void LessonItemToggle(LessonItem icon, bool setting)
        {
            LessonItem lessonItem = icon;
            if (lessonItem != null)
            {
                if (lessonItem.Icon != null)
                {
                    var lesson = lessonItem;
                    // A child sprite counts as the Spanish icon when its media name equals a
                    // submenu's SpanishIcon.
                    foreach (ISprite lesson2 in lesson.BackgroundSprite.Children)
                    {
                        foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
                        {
                            ActivityMenu_DisplayItem child2 = child;
                            var submenu = child2 as SpanishActivityMenu_SubMenu;

                            if (submenu != null)
                            {
                                if (submenu.SpanishIcon == lesson2.MediaName)
                                {
                                    if (setting == true)
                                    {
                                        lesson2.Visible = true;
                                        lessonItem.Icon.Visible = false;
                                    }
                                    else
                                    {
                                        lesson2.Visible = false;
                                        lessonItem.Icon.Visible = true;
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (IText text in lessonItem.Texts)
                {
                    IText lessonText = text;

                    foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
                    {
                        ActivityMenu_DisplayItem child2 = child;
                        var submenu = child2 as SpanishActivityMenu_SubMenu;

                        if (submenu != null)
                        {
                            if (setting == true)
                            {
                                if (child2.DisplayText == lessonText.GetText())
                                {
                                    if (!string.IsNullOrEmpty(submenu.DisplayTextSpanish))
                                    {
                                        lessonText.SetText(submenu.DisplayTextSpanish);
                                        // "Combinaciones" is the one translation given a smaller
                                        // font: 17 in Spanish, restored to 20 when switching back.
                                        if (submenu.DisplayTextSpanish.Equals("Combinaciones"))
                                        {
                                            lessonText.FontSize = 17;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (submenu.DisplayTextSpanish == lessonText.GetText())
                                {
                                    lessonText.SetText(submenu.DisplayText);
                                    if (submenu.DisplayTextSpanish.Equals("Combinaciones"))
                                    {
                                        lessonText.FontSize = 20;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only acts when there are no menu icons, in which case the tiles are sprites in
        /// PlacedIconsPanel. For each submenu child, its Spanish sprite is shown and its English
        /// sprite hidden, or the reverse when switching back.
        /// </summary>
        private void SetMainIconsToggle(bool set)
        {
            if (Icons.Count < 1)
            {
                foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
                {
                    var submenu = child as SpanishActivityMenu_SubMenu;
                    if (Icons.Count < 1)
                    {
                        foreach (ISprite icon in PlacedIconsPanel.Children)
                        {
                            if ((submenu != null)
                                && (submenu.SpanishIcon == icon.MediaName))
                            {
                                if (set)
                                {
                                    icon.Visible = true;
                                }
                                else
                                {
                                    icon.Visible = false;
                                }
                            }
                            else
                            {
                                // The English sprite is found by removing "_esp" from the Spanish
                                // name. For example, a SpanishIcon of "tile_esp" pairs with a
                                // sprite named "tile".
                                if ((submenu != null)
                                    && !string.IsNullOrEmpty(submenu.SpanishIcon)
                                    && (icon.MediaName == submenu.SpanishIcon.Replace("_esp", "")))
                                {
                                    if (set)
                                    {
                                        icon.Visible = false;
                                    }
                                    else
                                    {
                                        icon.Visible = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base view is prepared. It hides and positions the Spanish sprites,
        /// adjusts two specific tiles, sizes placed Spanish icons, and then applies the current
        /// language.
        /// </summary>
        protected override void PrepareView()
        {
            base.PrepareView();

            foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
            {
                var submenu = child as SpanishActivityMenu_SubMenu;
                foreach (ActivityMenuItem icon in Icons)
                {
                    string name = icon.DisplayItem.DisplayText;

                    foreach (ISprite sprite in icon.BackgroundSprite.Children)
                    {
                        ISprite iconSprite = sprite;

                        if ((submenu != null)
                            && (submenu.SpanishIcon == iconSprite.MediaName))
                        {
                            // The Spanish sprite is moved to the origin of the icon background and
                            // hidden until the language toggle shows it.
                            iconSprite.Location = Point.Origin;
                            iconSprite.Visible = false;
                        }

                        // Tiles whose submenu has one of these two Spanish subheadings get every
                        // background sprite moved up 10 units. This applies in both languages.
                        if ((submenu != null)
                            && (name == submenu.DisplayText)
                            && ((submenu.SubHeadingSpanish
                                    == "Sílabas con <b><i>s</i></b>, <b><i>m</i></b>, <b><i>l</i></b>, <b><i>p</i></b>")
                                || (submenu.SubHeadingSpanish
                                    == "Sílabas con <b><i>r</i></b>, <b><i>d</i></b>, <b><i>g</i></b>, <b><i>c</i></b>, <b><i>b</i></b>")))
                        {
                            iconSprite.Y -= 10;
                        }
                    }
                }
                if (Icons.Count < 1)
                {
                    // Size of the English placed sprite, taken from the sprite whose media name
                    // equals the submenu's MediaName. It stays 0 if there is no such sprite.
                    double iconWidth = 0;
                    double iconHeight = 0;
                    foreach (ISprite icon in PlacedIconsPanel.Children)
                    {
                        ISprite iconSprite = icon;
                        if ((submenu != null)
                            && (submenu.MediaName == iconSprite.MediaName))
                        {
                            iconWidth = iconSprite.Width;
                            iconHeight = iconSprite.Height;
                        }
                    }

                    foreach (ISprite icon in PlacedIconsPanel.Children)
                    {
                        ISprite iconSprite = icon;
                        if ((submenu != null)
                            && (submenu.SpanishIcon == iconSprite.MediaName))
                        {
                            iconSprite.Visible = false;
                            iconSprite.Width = iconWidth;
                            iconSprite.Height = iconHeight;
                            // Reset after use, so a second sprite with the same Spanish name in
                            // one pass gets a size of 0 instead of repeating the copy.
                            iconWidth = 0;
                            iconHeight = 0;
                        }
                    }
                }
            }

            // In English mode the texts are switched to Spanish and back. This leaves the labels
            // in English, but with the English-path font size (20 for "Combinaciones") and
            // activity-type Y placement applied.
            if (_spanishOrEnglish)
            {
                SetTextToSpanish(true);
            }
            else
            {
                SetTextToSpanish(true);
                SetTextToSpanish(false);
            }
        }

        /// <summary>
        /// After the base icons are downloaded, a Spanish graphic is added for each submenu child
        /// that names a SpanishIcon. It is parented to the matching icon's background, or to
        /// PlacedIconsPanel when there are no icons, for PrepareView and the toggles to find.
        /// </summary>
        protected override void DownloadIcons()
        {
            base.DownloadIcons();

            foreach (ActivityMenu_DisplayItem child in CurrentDisplayItem.Children)
            {
                var subMenuChild = child as SpanishActivityMenu_SubMenu;

                foreach (ActivityMenuItem icon in Icons)
                {
                    // A child is matched to its icon by key, so each Spanish graphic lands on the
                    // tile of its own submenu.
                    if ((subMenuChild != null)
                        && (subMenuChild.Key == icon.DisplayItem.Key))
                    {
                        if (!string.IsNullOrEmpty(subMenuChild.SpanishIcon))
                        {
                            var newIcon = InitializeGraphic(subMenuChild.SpanishIcon);
                            newIcon.ChangeParentTo(icon.BackgroundSprite);
                        }
                    }
                }
                if (Icons.Count < 1)
                {
                    if (subMenuChild != null)
                    {
                        if (!string.IsNullOrEmpty(subMenuChild.SpanishIcon))
                        {
                            var newIcon = InitializeGraphic(subMenuChild.SpanishIcon);
                            newIcon.ChangeParentTo(PlacedIconsPanel);
                            // The coordinates are taken from the point's string form. For example,
                            // a string such as "(300, 120)" becomes "300,120", which splits into x
                            // 300 and y 120. Convert.ToInt32 throws if a part is not an integer.
                            string tempStr = subMenuChild.Point.ToString().Replace("(", "").Replace(")", "").Replace(" ", "");
                            string[] pointOrigin = (tempStr.Split(new char[] {','}));
                            // The x value has the sidebar width subtracted, so a point given in
                            // whole-screen coordinates lands correctly inside the panel.
                            newIcon.Location = new Point((Convert.ToInt32(pointOrigin[0]) - _sidebarWidth), (Convert.ToInt32(pointOrigin[1]))); ;
                            // Z-index 50 keeps placed Spanish icons below the top bar and sidebar
                            // items, which use 99 and 100.
                            newIcon.ZIndex = 50;
                        }
                    }
                }
            }
        }

        protected override void SetUpWordTile(ActivityMenu_DisplayItem child, out string extraGraphic, out string extraGraphic2, out string icon)
        {
            extraGraphic = null;
            extraGraphic2 = null;
            // Falls back to "LessonTile" when the child has no media name.
            icon = child.MediaName ?? "LessonTile";

            // Keys are matched by substring, so any key containing one of these three fragments
            // uses the colour-scheme outline button.
            if ((child.Key.Contains("syl_formation")
                    || child.Key.Contains("syl_counting")
                    || child.Key.Contains("rvocab")))
            {
                // new graphic has the same theme as the menu, not the word icon
                icon = _currentColorSchemeColor + "_outline_button";
            }
        }
    }
}
