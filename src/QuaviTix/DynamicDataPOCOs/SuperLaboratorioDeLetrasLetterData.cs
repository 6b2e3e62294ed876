namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A letter and the name of its sound.
    /// </summary>
    public class SuperLaboratorioDeLetrasLetterData
    {
        public string Letter { get; set; }
        public string Audio { get; set; }
    }
}
