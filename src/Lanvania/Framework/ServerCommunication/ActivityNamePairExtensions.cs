/*
 * Looks up sequence names from class names and the reverse over a set of name pairs, and converts
 * a pair's sequence name into the runtime engine's Activity enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Data.Runtime;

namespace Lanvania.Framework.ServerCommunication
{
    public static class ActivityNamePairExtensions
    {
        public static string GetSequenceName(this ICollection<ActivityNamePair> activities, string className)
        {
            // First returns the earliest match when names repeat. It throws a bare
            // InvalidOperationException that does not include the class name when there is no
            // match.
            return activities.First(x => x.ClassName == className).SequenceName;
        }

        public static string GetClassName(this ICollection<ActivityNamePair> activities, string sequenceName)
        {
            try
            {
                return activities.First(x => x.SequenceName == sequenceName).ClassName;
            }
            catch (InvalidOperationException)
            {
                // Rethrown with the sequence name in the message. The original exception is not
                // attached as the inner exception.
                throw new InvalidOperationException("Failed to find activity: " + sequenceName);
            }
        }

        /// <summary>
        /// SequenceName must exactly match a member name of the Lanvania.Data.Runtime.Activity
        /// enum, including case.
        /// </summary>
        public static Activity ToEngineEnum(this ActivityNamePair sequenceName)
        {
            try
            {
                // Enum.Parse is case-sensitive here. A null name raises ArgumentNullException,
                // which derives from ArgumentException and is therefore wrapped below as well.
                return (Activity)Enum.Parse(typeof(Activity), sequenceName.SequenceName);
            }
            catch (ArgumentException argumentException)
            {
                throw new ArgumentException("The activity name: " + sequenceName.SequenceName +
                                            " does not exist in the Lanvania.Data.Runtime.Activity enum, chances are you have outdated engine dlls", argumentException);
            }
        }
    }
}
