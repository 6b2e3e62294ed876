namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The StoryCircles review tray: title, setting, character, problem and solution of the left
    /// and the right story.
    /// </summary>
    public class StoryCirclesTrayData
    {
        public string LeftSetting { get; set; }
        public string LeftCharacter { get; set; }
        public string LeftProblem { get; set; }
        public string LeftSolution { get; set; }
        public string LeftTitle { get; set; }
        public string RightSetting { get; set; }
        public string RightCharacter { get; set; }
        public string RightProblem { get; set; }
        public string RightSolution { get; set; }
        public string RightTitle { get; set; }
    }
}
