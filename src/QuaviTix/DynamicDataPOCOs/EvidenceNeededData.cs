/*
 * Models a passage as paragraphs split into sections, where each section may carry one Evidence
 * with a type. The constructor creates an empty Paragraphs list that callers fill; GetEvidence
 * walks paragraph then section by index, HasEvidence tests its result for null, and GetAllEvidence
 * flattens every section's Evidence in paragraph order.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuaviTix.DynamicDataPOCOs
{
	public class EvidenceNeededData
	{
		public EvidenceNeededData(int dataSetNum)
		{
			DataSetNumber = dataSetNum;
			Skillname = "";
			Title = "";
			Author = "";
			IntroParagraph = "";
			MainPoint = "";
			Paragraphs = new List<EN_Paragraph>();
		}

		public int DataSetNumber { get; set; }
		public string Skillname { get; set; }
		public string Title { get; set; }
		public string Author { get; set; }
		public string IntroParagraph { get; set; }
		public string MainPoint { get; set; }
		public List<EN_Paragraph> Paragraphs { get; private set; }

		public bool HasEvidence(int paragraphIndex, int sectionIndex)
		{
			// False both for a section without evidence and for indexes outside either list, since
			// GetEvidence returns null in each case.
			return (GetEvidence(paragraphIndex, sectionIndex) != null);
		}

		public Evidence GetEvidence(int paragraphIndex, int sectionIndex)
		{
			try
			{
				return Paragraphs[paragraphIndex].Sections[sectionIndex].Evidence;
			}
			catch (System.ArgumentOutOfRangeException)
			{
				return null;
			}
		}

		public IEnumerable<Evidence> GetAllEvidence()
		{
			// Yields null for each section that has no Evidence, so callers must skip those
			// entries.
			return Paragraphs.SelectMany(x => x.Sections.Select(y => y.Evidence));
		}

		public class EN_Paragraph
		{
			public string Text { get; private set; }
			public List<Section> Sections { get; private set; }

			public EN_Paragraph(string text)
			{
				Text = text;
				Sections = new List<Section>();
			}
		}

		public class Section
		{
			public string Text { get; private set; }
			public Evidence Evidence { get; set; }

			public Section(string text)
			{
				Text = text;
				Evidence = null;
			}
		}

		public class Evidence
		{
			public string Text { get; private set; }
			public EvidenceType Type { get; set; }

			public Evidence(string text)
			{
				Text = text;
				Type = EvidenceType.None;
			}
		}
	}
}
