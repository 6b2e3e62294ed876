namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SoundPlay word: how many sounds (phonemes) it has, which is the answer the learner
    /// gives; its picture and audio are named after its place in the dataset.
    /// </summary>
    public class SoundCheckData
    {
        public int NumberOfSounds { get; set; }
    }
}
