/*
 * Maps activity names to file-name stems and resolves types by name across the loaded assemblies.
 */
using SelvoVel.Helpers;
using Lanvania.Framework;
using ValneRex.Framework;
using System.Reflection;

namespace SelvoVel.Helpers
{
	public static class ActivityFilenameHelpers
	{
		private static string _nameSpace = "SelvoVel.";

		public static string GetActivityFilename(string activityName, IActivityNameMap activityNameMap)
		{
			string actName = activityName;

			var metaData = activityNameMap.GetActivityDetailsFromName(activityName);

			// An unknown name is returned as given, with no prefix or suffix stripping.
			if (metaData == null)
			{
				return actName;
			}

			return GetActivityFilename(metaData, activityNameMap);
		}

	    public static string GetActivityFilename(ActivityMetaData activity, IActivityNameMap activityNameMap)
	    {
            if (activity == null)
            {
                return string.Empty;
            }

	        string actName = activity.ActivityName;

            if (actName.StartsWith("Test_"))
            {
                actName = actName.Substring(5); // Remove the Test_
            }

	        // Keeps the text before the first "__", so "Test_Puzzle__Hard" becomes "Puzzle". Empty
	        // entries are dropped, so "__Hard" gives "Hard".
	        if (actName.Contains("__"))
	        {
	            string[] splits = actName.Split(new string[] { "__" }, System.StringSplitOptions.RemoveEmptyEntries);
	            if (splits.Length > 0)
	            {
	                actName = splits[0];
	            }
	        }

            return actName;
	    }

	    public static System.Type GetType(string typeName)
	    {
	        // Type.GetType alone only finds assembly-qualified names or types in the executing
	        // assembly and mscorlib, so every loaded assembly is then searched; the first match
	        // wins, and null means no assembly had the type.
	        System.Type type = System.Type.GetType(typeName);

	        if (type != null)
	            return type;

	        var assemblies = System.AppDomain.CurrentDomain.GetAssemblies();

	        foreach (Assembly assembly in assemblies)
	        {
	            type = assembly.GetType(typeName);
	            if (type != null)
	                return type;
	        }

	        return null;
	    }
	}
}
