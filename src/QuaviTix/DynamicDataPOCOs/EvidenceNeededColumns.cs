/*
 * Holds the exact header strings of an evidence spreadsheet as constants, plus their count, so
 * other code can name columns without repeating literal text. Every value is a const, so code
 * using one gets the string copied in at build time and must be rebuilt after a change here.
 */
namespace QuaviTix.DynamicDataPOCOs
{
	/// <summary>
	/// Header names in the evidence spreadsheet. Paragraphs 2 to 4 each have two sections, and each
	/// section has text, presence, evidence text and type columns.
	/// </summary>
	public class EvidenceNeededColumns
	{
		/// <summary>
		/// Constant names and header text differ in places: DATA_SET_NAME holds "Dataset Name" and
		/// TITLE holds "Passage Title".
		/// </summary>
		public const string GRADE = "Grade";
		public const string DATA_SET_NAME = "Dataset Name";
		public const string SKILL_NAME = "Skill Name";
		public const string TITLE = "Passage Title";
		public const string AUTHOR = "Passage Author";
		/// <summary>
		/// Paragraph 1 has this single column and no section or evidence columns, unlike paragraphs
		/// 2 to 4.
		/// </summary>
		public const string P1 = "Paragraph 1";
		public const string TOPIC = "Topic Sentence";

		/// <summary>
		/// Each later paragraph has one whole-paragraph column before its section columns, and the
		/// values follow one pattern, so P3_S2_TYPE is "Paragraph 3 Section 2 Evidence Type".
		/// </summary>
		public const string P2 = "Paragraph 2";
		public const string P2_S1 = "Paragraph 2 Section 1";
		public const string P2_S1_PRESENT = "Paragraph 2 Section 1 Evidence Present";
		public const string P2_S1_TEXT = "Paragraph 2 Section 1 Evidence Text";
		public const string P2_S1_TYPE = "Paragraph 2 Section 1 Evidence Type";
		public const string P2_S2 = "Paragraph 2 Section 2";
		public const string P2_S2_PRESENT = "Paragraph 2 Section 2 Evidence Present";
		public const string P2_S2_TEXT = "Paragraph 2 Section 2 Evidence Text";
		public const string P2_S2_TYPE = "Paragraph 2 Section 2 Evidence Type";

		public const string P3 = "Paragraph 3";
		public const string P3_S1 = "Paragraph 3 Section 1";
		public const string P3_S1_PRESENT = "Paragraph 3 Section 1 Evidence Present";
		public const string P3_S1_TEXT = "Paragraph 3 Section 1 Evidence Text";
		public const string P3_S1_TYPE = "Paragraph 3 Section 1 Evidence Type";
		public const string P3_S2 = "Paragraph 3 Section 2";
		public const string P3_S2_PRESENT = "Paragraph 3 Section 2 Evidence Present";
		public const string P3_S2_TEXT = "Paragraph 3 Section 2 Evidence Text";
		public const string P3_S2_TYPE = "Paragraph 3 Section 2 Evidence Type";

		/// <summary>
		/// Paragraph 4 is the last one with evidence columns; another paragraph in the same shape
		/// would add nine headers.
		/// </summary>
		public const string P4 = "Paragraph 4";
		public const string P4_S1 = "Paragraph 4 Section 1";
		public const string P4_S1_PRESENT = "Paragraph 4 Section 1 Evidence Present";
		public const string P4_S1_TEXT = "Paragraph 4 Section 1 Evidence Text";
		public const string P4_S1_TYPE = "Paragraph 4 Section 1 Evidence Type";
		public const string P4_S2 = "Paragraph 4 Section 2";
		public const string P4_S2_PRESENT = "Paragraph 4 Section 2 Evidence Present";
		public const string P4_S2_TEXT = "Paragraph 4 Section 2 Evidence Text";
		public const string P4_S2_TYPE = "Paragraph 4 Section 2 Evidence Type";

		/// <summary>
		/// That makes 34 columns: 7 fixed ones plus 3 paragraphs of 1 + 2×4 each. Adding or
		/// removing a header constant means changing this count.
		/// </summary>
		public const int COLUMN_COUNT = 34;
	}
}
