using System.Collections.Generic;
using ValneRex.Attributes;
using ValneRex.Enum;

namespace Lanvania.Framework
{
    /// <summary>
    /// Encapsulates the attributes of the activities added in the system
    /// Activity classes are decorated by a meta attribute named ActivityMetaAttribute
    /// This object populates the collection of activities shown in the Lanvania UI
    /// </summary>
    public class ActivityMetaData
    {
        /// <summary>
        /// Name of the activity as shown in the menu
        /// This is direct mapping from the MappingWithFiles.ini or SequenceList.ini file
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// Name of the sequence telling which sequence this activity belongs to
        /// This is direct mapping from the MappingWithFiles.ini or SequenceList.ini file
        /// </summary>
        public string SequenceActivityName { get; set; }

        /// <summary>
        /// Name of the corresponding class which handles this activity
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// Name of the namespace which contains the class handling this activity
        /// </summary>
        public string NameSpace { get; set; }

        /// <summary>
        /// Is this activity in alpha stage? If yes, it will show up in the UI on Alpha level
        /// </summary>
        public bool IsInAlpha { get; set; }
        
        /// <summary>
        /// Is this activity in beta stage? If yes, it will show up in the UI on Beta level
        /// </summary>
        public bool IsInBeta { get; set; }

        /// <summary>
        /// Is this activity in release stage? If yes, it will show up in the UI on Release level
        /// </summary>
        public bool IsReleased { get; set; }

        /// <summary>
        /// Is this activity a part of a sequence?
        /// </summary>
        public bool IsSequenced { get; set; }

        /// <summary>
        /// Should this activity be shown up in menu or not? 
        /// Sequenced activities are not shown in Menu, because they are part of another bigger activity. 
        /// Therefore, even if the IsSequenced is true, the IsInMenu property must be false
        /// </summary>
        public bool IsInMenu { get; set; }

        /// <summary>
        /// If the premise of this activity is a template based activity, 
        /// that means the premise of this activity is based on function variables, 
        /// then this property is set as true
        /// </summary>
        public bool IsTemplatedActivity { get; set; }

        /// <summary>
        /// The product to which this activity belongs to
        /// </summary>
        public Product? ProductFeature { get; set; }

        /// <summary>
        /// A special type of activity, found only in the tools/Toolstest product build and some lanvania_standalone project builds
        /// This facility is given so that the non-programmers can run different sequenced activities at one go by running a test activitiy
        /// Basic util is to run an activity, where the dataset supplied is not the default one but a pre defined collection
        /// of datasets.
        /// </summary>
        public bool IsAutomationActivity { get; set; }

        /// <summary>
        /// A special type of activity, found only in the tools/Toolstest product build and some lanvania_standalone project builds
        /// This facility is given so that the non-programmers can run different sequenced activities at one go by running a test activitiy
        /// Basic util is to run an activity, where the dataset supplied is not the default one but a pre defined collection
        /// of datasets.
        /// </summary>
        public bool IsAutomationTest { get; set; }

        /// <summary>
        /// List of those activities, which we would decorate as automation because they would be checked to decide the desirability of the project
        /// Only activities holding the premise, dataset, etc as shown in CM0190, CM0191 etc are inserted to the file.
        /// However, in later projects we have to decide based on the failure of the aforementioned activities to remove or move 
        /// activities from older product features to present one.
        /// </summary>
        public List<AutomationModeAttribute> AutomationModeAttributes { get; set; }

        /// <summary>
        /// Namespace and class name joined by a dot
        /// </summary>
        public string FullName { get { return NameSpace + "." + ClassName; } }
        
        /// <summary>
        /// The premise file associated with this activity
        /// </summary>
        public string ActivityJsonFile { get; set; }
        
        /// <summary>
        /// The dataset file associated with this activity
        /// </summary>
        public string DatasetJsonFile { get; set; } 
        
        /// <summary>
        /// The list starts empty, not null, so callers can add automation attributes without
        /// creating the list first.
        /// </summary>
        public ActivityMetaData()
        {
            AutomationModeAttributes = new List<AutomationModeAttribute>();
        }

        //Method override for compares in lists
        public override bool Equals(object obj)
        {
            // Any object that is not an ActivityMetaData, and null, compares as not equal.
            ActivityMetaData activityMetaData = obj as ActivityMetaData;
            if (activityMetaData == null)
            {
                return false;
            }
            // Equality uses ActivityName alone, and GetHashCode below uses the same field, so the
            // two stay consistent. Two entries with the same name but a different class, namespace
            // or sequence count as the same item in List.Contains, Remove and hashed collections.
            // A null ActivityName throws here and in GetHashCode.
            return ActivityName.Equals(activityMetaData.ActivityName);
        }

        //Mehtod override for hash code for lists
        public override int GetHashCode()
        {
            //getting hash from name only enough to show uniqueness
            return ActivityName.GetHashCode();
        }
    }
}
