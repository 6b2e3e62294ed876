using System.Collections.Generic;

namespace SelvoVel.HiddenObjectsTemplate
{
   /// <summary>
    /// This class is used to represent HiddenObjects dataset. One should be created and added to the 
    /// dataset for every question that should be asked.
    /// 
    /// Please note: this class, and all its supporting objects, must have a default constructor, 
    /// and all the fields that need to be serialized must be public.
    /// </summary>
    public class HiddenObjectDatasetData
    {
        public int Dataset;
        public List<HiddenObjectScreenData> HiddenObjectScreenData;

        public HiddenObjectDatasetData()
        {
            HiddenObjectScreenData = new List<HiddenObjectScreenData>();
        }
    }

    /// <summary>
    /// One hidden-object screen, with its question, answer, skill and target audio. Its object list
    /// also starts empty.
    /// </summary>
    public class HiddenObjectScreenData
    {
        public string QuestionText;
        public string AnswerText;
        public string SkillName;
        public string TargetAudio;
        public List<HiddenObjectData> HiddenObjectData;

        public HiddenObjectScreenData()
        {
            HiddenObjectData = new List<HiddenObjectData>();
        }
    }

}
