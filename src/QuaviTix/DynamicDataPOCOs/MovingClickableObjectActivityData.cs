using System.Collections.Generic;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Framework;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// Contains information specific to the json activity definition.
    /// </summary>
    public class MovingClickableObjectActivityData
    {
        #region Properties - auto-implemented

        /// <summary>
        /// Gets or sets the component data.
        /// </summary>
        public IMovingClickableObjectsComponentData ComponentData { get; set; }

        /// <summary>
        /// Gets or sets the prompt data.
        /// </summary>
        public List<LaunchPadData> LaunchPadDatas { get; set; }

        /// <summary>
        /// Gets or sets the common activity data
        /// </summary>
        public CommonTemplateActivityData CommonData { get; set; }

        #endregion

        #region Construction

        public MovingClickableObjectActivityData()
        {
            CommonData = new CommonTemplateActivityData();
            LaunchPadDatas = new List<LaunchPadData>();
        }

        #endregion Construction
    }

    /// <summary>
    /// Question data for one dataset, chosen by DatasetNum.
    /// </summary>
    public class MovingClickableObjectDatasetData
    {
        #region Properties - auto-implemented

        /// <summary>
        /// Gets or sets the dataset number.
        /// </summary>
        public int DatasetNum { get; set; }


        /// <summary>
        /// Gets or sets the Questions
        /// </summary>
        public List<TemplateQuestion> Questions { get; set; }

        #endregion

        #region Construction

        public MovingClickableObjectDatasetData()
        {
            Questions = new List<TemplateQuestion>();
        }

        #endregion
    }

    /// <summary>
    /// CorrectCount and AskedCount are short counters whose updates happen outside this class.
    /// </summary>
    public class TemplateQuestion 
    {
        #region Properties - auto-implemented

        /// <summary>
        /// List of targets for the question, 
        /// the number of targets determines how many times the question will be asked.
        /// </summary>
        public List<Target> Targets { get; set; }

        /// <summary>
        /// Gets or sets the list of distractors for the question.
        /// </summary>
        public List<Distractor> Distractors { get; set; }

        public Skill Skill { get; set; }

        public short CorrectCount { get; set; }

        public short AskedCount { get; set; }
        #endregion 

        #region Construction

        /// <summary>
        /// Lists and Skill start non-null so loaded data can be added without checks.
        /// </summary>
        public TemplateQuestion()
        {
            Distractors = new List<Distractor>();
            Targets = new List<Target>();
            Skill = new Skill();
        }

        #endregion

    }

    /// <summary>
    /// Defines a selectable item that is necessary for the player to select in order to complete the activity.
    /// </summary>
    public class Target : SelectableItem
    {
    }

    /// <summary>
    /// Defines a selectable item that is NOT necessary for the player to select in order
    /// to complete the activity.
    /// </summary>
    public class Distractor : SelectableItem
    {
    }

    /// <summary>
    /// Skill name with the name of its audio.
    /// </summary>
    public class Skill
    {
        #region Properties - auto-implemented

        public string SkillName { get; set; }

        public string AudioName { get; set; }

        #endregion

        #region Construction

        public Skill()
        {
        }

        #endregion
    }
}
