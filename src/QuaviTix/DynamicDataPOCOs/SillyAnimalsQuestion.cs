namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SillyAnimals question: the word shown, and its part of speech (a noun's pictures are
    /// still, the others are animated).
    /// </summary>
    public class SillyAnimalsQuestion
    {
        public string TargetWord { get; set; }
        public WordType TargetWordType { get; set; }
    }
}
