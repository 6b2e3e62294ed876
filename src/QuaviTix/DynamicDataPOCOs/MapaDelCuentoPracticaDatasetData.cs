/*
 * Splits one dataset into six separate option lists. All six share the same option type of a skill
 * name and option text.
 */
using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
	public class MapaDelCuentoPracticaDatasetData
	{
		public int DatasetNum { get; set; }
		public List<MapaDelCuentoPracticaOptionData> PersonajeOptions { get; set; }
		public List<MapaDelCuentoPracticaOptionData> EscenarioOptions { get; set; }
		public List<MapaDelCuentoPracticaOptionData> ProblemaOptions { get; set; }
		public List<MapaDelCuentoPracticaOptionData> TramaOptions { get; set; }
		public List<MapaDelCuentoPracticaOptionData> SolucionOptions { get; set; }
		public List<MapaDelCuentoPracticaOptionData> MoralejaOptions { get; set; }
	}

	public class MapaDelCuentoPracticaOptionData
	{
	    /// <summary>
	    /// These are public fields rather than properties, unlike in the dataset class above, so
	    /// reflection that looks only at properties skips them.
	    /// </summary>
	    public string SkillName;
		public string OptionText;
	}
}
