/*
 * Builds the Spanish activity menu tree from a JSON file by turning each dictionary node into
 * either an activity-instance leaf or a submenu whose children are converted recursively.
 * LoadMenuJson reads the file through the shared dynamic data provider and then calls TrySetRoot.
 * LoadActivityDetails refills _activityDetails from the activity name map. ConvertToActivityMenu
 * returns null for activities whose type cannot be resolved and for enabled submenus left with no
 * children. Because a null child is never added, an emptied submenu can in turn remove its parent.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ActivityMenu;
using QuaviTix;
using QuaviTix.Extensions;
using System.Linq;
using ValneRex.Framework;
using System.Reflection;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;

namespace SelvoVel.SpanishActivityMenu
{
	public class SpanishActivityMenuDataProvider : ActivityMenuDataProvider
	{
		public SpanishActivityMenuDataProvider(IDynamicDataProvider dynamicDataProvider, IActivityNameMap activityNameMap)
			: base(dynamicDataProvider, activityNameMap)
		{

		}


		protected override void LoadMenuJson()
		{
			_dynamicDataProvider.LoadJsonFile("DynamicData/SpanishActivityMenu.json");

			TrySetRoot();
		}


		protected override void LoadActivityDetails()
		{
			// Replaces _activityDetails outright with the Spanish details from the name map, not
			// merging them with any earlier set.
			_activityDetails = _activityNameMap.GetSpanishActivityDetails(true);
		}

		public override ActivityMenu_DisplayItem ConvertToActivityMenu(Dictionary<string, object> item)
		{
			// Unresolvable activities yield null, which the recursive child loop below skips, so
			// they disappear from the tree.
			if (item.ContainsKey("ActivityName") && IsActivityLabledIncomplete((string)item["ActivityName"]))
			{
				return null;
			}

			Point? point = null;
			if (item.ContainsKey("Point"))
			{
				// The point is expected as "x,y", e.g. "120,45" gives Point(120, 45). Parts beyond
				// the second are ignored. A non-numeric part makes int.Parse throw, and a single
				// part makes arr[1] throw.
				string[] split = ((string)item["Point"]).Split(',');

				int[] arr = split.Select(x => int.Parse(x)).ToArray();

				point = new Point(arr[0], arr[1]);
			}

			string mediaName = item.ContainsKey("Icon") ? (string)item["Icon"] : null;

			string type = (item.ContainsKey("Type") ? (string)item["Type"] : string.Empty);
			string icon2 = (item.ContainsKey("Icon2") ? (string)item["Icon2"] : null);
			string spanishIcon = (item.ContainsKey("SpanishIcon") ? (string)item["SpanishIcon"] : null);
			string key = (item.ContainsKey("ItemKey") ? (string)item["ItemKey"] : null);
			string displayText = (item.ContainsKey("DisplayText") ? (string)item["DisplayText"] : null);
			string displayTextSpanish = (item.ContainsKey("DisplayTextSpanish") ? (string)item["DisplayTextSpanish"] : null);
			// A missing Title falls back to ItemKey, and the check at the activity branch repeats
			// this fallback for a Title key present with a null value.
			string title = (item.ContainsKey("Title") ? (string)item["Title"] : key);
			string spanishTitle = (item.ContainsKey("SpanishTitle") ? (string)item["SpanishTitle"] : null);
			string style = (item.ContainsKey("Style") ? (string)item["Style"] : null);
			bool isSecNavEnabled = false;
			if (item.ContainsKey("NavBarEnabled"))
			{
				// TryParse leaves the flag false on unparsable text, so a bad value turns the
				// secondary nav bar off instead of throwing.
				Boolean.TryParse((string)item["NavBarEnabled"], out isSecNavEnabled);
			}

			// Turns the XML-escaped line feed into a real newline, and only in Title; SpanishTitle
			// is passed through unchanged.
			if (title != null) title = title.Replace("&#x000a;", "\n");
			string subheading = (item.ContainsKey("Subheading") ? (string)item["Subheading"] : "");
			string subHeadingSpanish = (item.ContainsKey("SubHeadingSpanish") ? (string)item["SubHeadingSpanish"] : "");
			string screenHeading = (item.ContainsKey("ScreenHeading") ? (string)item["ScreenHeading"] : null);

			#region Language
			string language = item.ContainsKey("Language") ? (string)item["Language"] : null;
			// An entry with no Language matches every student. Otherwise the lower-cased value
			// must equal the student's L1 ISO abbreviation. An activity entry that fails this test
			// is not dropped but goes on to the submenu branch.
			var containsL1 = language == null || language.ToLower() == Interface.Static.Student.L1.ToIsoAbbreviation();
			#endregion

			//If this is an activity instance
			if (item.ContainsKey("ActivityName") && containsL1)
			{
				string activityName = (string)item["ActivityName"];
				if (title == null)
				{
					title = key;
				}
				// DataSet is required here: a missing key throws KeyNotFoundException and
				// non-numeric text makes int.Parse throw. Activity instances are always enabled.
				return new SpanishActivityMenu_ActivityInstance()
				{
					Title = title,
					SpanishTitle = spanishTitle,
					ActivityName = activityName,
					MediaName = mediaName,
					DataSet = int.Parse((string)item["DataSet"]),
					ActivityType = (item.ContainsKey("ActivityType") ? (string)item["ActivityType"] : null),
					ActivityTypeSpanish = (item.ContainsKey("ActivityTypeSpanish") ? (string)item["ActivityTypeSpanish"] : null),
					Enabled = true,
					Point = point,
					Type = type,
					ActivitySpecific = (item.ContainsKey("ActivitySpecific") ? (string)item["ActivitySpecific"] : null),
					Icon2 = icon2,
					Key = key,
					DisplayText = displayText,
					DisplayTextSpanish = displayTextSpanish,
					Style = style,
					IsSecondaryNavBarEnabled = isSecNavEnabled
				};
			}
			//If this is a sub menu item
			else
			{
				// Enabled defaults to "True". Boolean.Parse ignores case and surrounding
				// whitespace but throws on any other text, such as "yes".
				string enabled = item.ContainsKey("Enabled") ? (string)item["Enabled"] : "True";

				SpanishActivityMenu_SubMenu item1 = new SpanishActivityMenu_SubMenu()
				{
					ScreenHeading = screenHeading,
					Title = title,
					SpanishTitle = spanishTitle,
					Subheading = subheading,
					SubHeadingSpanish = subHeadingSpanish,
					MediaName = mediaName,
					Background = (item.ContainsKey("Background") ? (string)item["Background"] : null),
					Type = type,
					DisplayText = displayText,
					DisplayTextSpanish = displayTextSpanish,
					Icon2 = icon2,
					SpanishIcon = spanishIcon,
					Key = key,
					Enabled = Boolean.Parse(enabled),
					Point = point,
					Style = style,
					IsSecondaryNavBarEnabled = isSecNavEnabled
				};

				//Add child items recursively.
				Dictionary<string, object>[] children = item.ContainsKey("Children") ? _dynamicDataProvider.ToArrayOfDictionaries(item["Children"]) : null;
				if (children != null)
				{
					foreach (Dictionary<string, object> child in children)
					{
						// Null entries in the Children array are skipped, and each remaining child
						// goes through this same method, so whole subtrees can be pruned.
						if (child != null)
						{
							ActivityMenu_DisplayItem childDisplay = ConvertToActivityMenu(child);
							if (childDisplay != null)
							{
								item1.Children.Add(childDisplay);
							}
						}
					}
				}

				// An enabled submenu with no surviving children is removed, while a disabled one
				// is kept even when empty.
				if (item1.Children.Count == 0 && item1.Enabled)
				{
					return null;
				}

				return item1;
			}
		}

		protected override bool IsActivityLabledIncomplete(string activityName)
		{
			// The type is found by naming convention, namespace and class both equal to the
			// activity name, looked up first in Lanvania.Espanol and then in Lanvania.Espanol3D. A
			// name found in neither counts as incomplete, so its entry is dropped; a name found is
			// listed, whatever its visibility attribute names.
			Type activityType = Type.GetType(string.Format("SelvoVel.{0}.{0}, Lanvania.Espanol", activityName));
			if (activityType == null)
			{
				activityType = Type.GetType(string.Format("SelvoVel.{0}.{0}, Lanvania.Espanol3D", activityName));
				if (activityType == null) return true;
			}
			return false;
		}
	}
}
