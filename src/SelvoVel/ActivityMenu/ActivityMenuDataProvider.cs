/*
 * Builds Root once, during construction. The known activities are loaded first, then the menu
 * file, whose top object ConvertToActivityMenu turns recursively into
 * ActivityMenu_ActivityInstance items (those naming an activity) and ActivityMenu_SubMenu items
 * (all others). Every value is read as a string and parsed on the spot, so a malformed required
 * field throws out of the constructor. The load steps are virtual and run from the base
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using Lanvania.Framework;
using ValneRex.Framework;
using ValneRex.Static;

namespace SelvoVel.ActivityMenu
{
    /// <summary>
    /// Builds the menu tree from the menu data (Persistent.ActivityMenuJsonPath): the file's object
    /// is the root, and each item holds its Children. An item with an ActivityName starts that
    /// activity; entries of activities the program does not have are left out, and so are
    /// enabled submenus left without children.
    /// </summary>
    public class ActivityMenuDataProvider
    {
        protected readonly IDynamicDataProvider _dynamicDataProvider;
        protected readonly IActivityNameMap _activityNameMap;
        protected List<ActivityMetaData> _activityDetails;

        public ActivityMenuDataProvider(IDynamicDataProvider dynamicDataProvider, IActivityNameMap activityNameMap)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _activityNameMap = activityNameMap;

            // Must stay first: conversion calls IsActivityLabledIncomplete, which reads
            // _activityDetails. Both calls are virtual and run before a derived constructor's
            // body, so overrides can rely only on the injected fields and the derived class's
            // field initializers.
            LoadActivityDetails();
            LoadMenuJson();
        }

        /// <summary>
        /// Null when the menu data has no items.
        /// </summary>
        public ActivityMenu_DisplayItem Root { get; private set; }

        protected virtual void LoadMenuJson()
        {
            _dynamicDataProvider.LoadJsonFile(Persistent.ActivityMenuJsonPath);

            // TrySetRoot reads what LoadJsonFile left in ParsedObjects, so it must follow the
            // load.
            TrySetRoot();
        }

        protected virtual void LoadActivityDetails()
        {
            _activityDetails = _activityNameMap.GetActivityDetails(true);
        }

        protected void TrySetRoot()
        {
            if (_dynamicDataProvider.ParsedObjects != null && _dynamicDataProvider.ParsedObjects.Count > 0)
            {
                // Root also stays null when the conversion drops the top item, for example an
                // enabled root with no surviving children.
                Root = ConvertToActivityMenu(_dynamicDataProvider.ParsedObjects);
            }
        }

        public virtual ActivityMenu_DisplayItem ConvertToActivityMenu(Dictionary<string, object> item)
        {
            // Checked before any other field is read, so a left-out activity's malformed Point or
            // DataSet never throws.
            if (item.ContainsKey("ActivityName") && IsActivityLabledIncomplete((string)item["ActivityName"]))
            {
                return null;
            }

            Point? point = null;
            if (item.ContainsKey("Point"))
            {
                // "x,y", such as "120,45".
                int[] coordinates = ((string)item["Point"]).Split(',').Select(x => int.Parse(x)).ToArray();
                // Parts past the second are ignored; a single number fails at coordinates[1], and
                // non-numeric text makes int.Parse throw.
                point = new Point(coordinates[0], coordinates[1]);
            }

            string key = item.ContainsKey("ItemKey") ? (string)item["ItemKey"] : null;
            string title = item.ContainsKey("Title") ? (string)item["Title"] : key;
            // The data may hold the character reference &#x000a; as literal text; it becomes a
            // newline, so "Read&#x000a;Along" shows on two lines.
            if (title != null) title = title.Replace("&#x000a;", "\n");
            bool isSecondaryNavBarEnabled = false;
            if (item.ContainsKey("NavBarEnabled"))
            {
                // Text other than true or false, in any letter case, leaves the flag false instead
                // of throwing.
                Boolean.TryParse((string)item["NavBarEnabled"], out isSecondaryNavBarEnabled);
            }

            ActivityMenu_DisplayItem displayItem;
            if (item.ContainsKey("ActivityName"))
            {
                // DataSet is required for an activity entry: a missing key or non-numeric text
                // throws. Children of an activity entry are never read.
                displayItem = new ActivityMenu_ActivityInstance
                {
                    ActivityName = (string)item["ActivityName"],
                    DataSet = int.Parse((string)item["DataSet"]),
                    ActivityType = item.ContainsKey("ActivityType") ? (string)item["ActivityType"] : null,
                    ActivitySpecific = item.ContainsKey("ActivitySpecific") ? (string)item["ActivitySpecific"] : null
                };
            }
            else
            {
                // Enabled defaults to true, but unlike NavBarEnabled it uses Boolean.Parse, so
                // unreadable text throws.
                displayItem = new ActivityMenu_SubMenu
                {
                    Background = item.ContainsKey("Background") ? (string)item["Background"] : null,
                    Enabled = Boolean.Parse(item.ContainsKey("Enabled") ? (string)item["Enabled"] : "True")
                };
            }

            displayItem.ScreenHeading = item.ContainsKey("ScreenHeading") ? (string)item["ScreenHeading"] : null;
            displayItem.Title = title;
            displayItem.Subheading = item.ContainsKey("Subheading") ? (string)item["Subheading"] : "";
            displayItem.MediaName = item.ContainsKey("Icon") ? (string)item["Icon"] : null;
            displayItem.Point = point;
            displayItem.Type = item.ContainsKey("Type") ? (string)item["Type"] : string.Empty;
            displayItem.DisplayText = item.ContainsKey("DisplayText") ? (string)item["DisplayText"] : null;
            displayItem.Icon2 = item.ContainsKey("Icon2") ? (string)item["Icon2"] : null;
            displayItem.Key = key;
            displayItem.Style = item.ContainsKey("Style") ? (string)item["Style"] : null;
            displayItem.IsSecondaryNavBarEnabled = isSecondaryNavBarEnabled;

            if (displayItem is ActivityMenu_SubMenu)
            {
                var children = item.ContainsKey("Children") ? _dynamicDataProvider.ToArrayOfDictionaries(item["Children"]) : null;
                if (children != null)
                {
                    // Children are converted depth-first in file order; null entries and children
                    // that convert to null are skipped.
                    foreach (var child in children.Where(x => x != null))
                    {
                        var childItem = ConvertToActivityMenu(child);
                        if (childItem != null)
                        {
                            displayItem.Children.Add(childItem);
                        }
                    }
                }

                // An enabled submenu left empty is dropped, which can in turn empty and drop its
                // parent; a disabled submenu is kept even when it is empty.
                if (displayItem.Children.Count == 0 && displayItem.Enabled)
                {
                    return null;
                }
            }

            return displayItem;
        }

        /// <summary>
        /// An activity is left out of the menu when the program has no activity of that name.
        /// </summary>
        protected virtual bool IsActivityLabledIncomplete(string activityName)
        {
            // Exact, case-sensitive match by ==, scanning the whole list once for each activity
            // entry.
            return !_activityDetails.Any(x => x.ActivityName == activityName);
        }
    }
}
