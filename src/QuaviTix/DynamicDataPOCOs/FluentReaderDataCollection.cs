/*
 * Holds one fluency-reading dataset row. The _DESC strings and _COL indexes name and position its
 * eleven columns, with COLUMN_COUNT as their total. The data set number is fixed at construction,
 * the other fields start empty or zero and are filled afterwards, and IsComplete reports whether
 * all required fields have been filled.
 */
using System;

namespace QuaviTix.DynamicDataPOCOs
{
	public class FluentReaderDataCollection
	{
		public const string DATA_SET_DESC = "Data Set";
		public const string DATA_SET_NAME_DESC = "Data Set Name";
		public const string SKILL_NAME_DESC = "Skill Name";
		public const string GRADE_DESC = "Grade Level";
		public const string BOOK_TITLE_DESC = "Book Title";
		public const string AUTHOR_NAME_DESC = "Author Name";
		public const string READING_PASSAGE_DESC = "Reading Passage";
		public const string FONT_SIZE_DESC = "Font Size";
		public const string WORD_COUNT_DESC = "Word Count";
		public const string NOTES_DESC = "Notes";
		public const string RECORDING_NAME_DESC = "Fluency Assessment";

		public const int DATA_SET_COL = 0;
		public const int DATA_SET_NAME_COL = 1;
		public const int SKILL_NAME_COL = 2;
		public const int GRADE_COL = 3;
		public const int BOOK_TITLE_COL = 4;
		public const int AUTHOR_NAME_COL = 5;
		public const int READING_PASSAGE_COL = 6;
		public const int FONT_SIZE_COL = 7;
		public const int WORD_COUNT_COL = 8;
		public const int RECORDING_NAME_COL = 9;
		/// <summary>
		/// RECORDING_NAME_COL precedes NOTES_COL in index order, though their descriptions are
		/// listed the other way round.
		/// </summary>
		public const int NOTES_COL = 10;
		public const int COLUMN_COUNT = 11;

		public int DataSet { get; private set; }
		public string DataSetName { get; set; }
		public string SkillName { get; set; }
		public string GradeLevel { get; set; }
		public string BookTitle { get; set; }
		public string AuthorName { get; set; }
		public string ReadingPassage { get; set; }
		public int FontSize { get; set; }
		public int WordCount { get; set; }
		public string Notes { get; set; }
		public string RecordingName { get; set; }

		public FluentReaderDataCollection(int dataSet)
		{
			DataSet = dataSet;
			// Empty strings rather than null, so IsNullOrEmpty in IsComplete treats untouched
			// fields as missing.
			DataSetName = SkillName = GradeLevel = BookTitle = AuthorName = ReadingPassage = Notes = RecordingName = "";
			WordCount = FontSize = 0;
		}

		/// <summary>
		/// True only when DataSet and every field except Notes are filled, meaning nonzero numbers
		/// and non-empty strings. For example, a row with everything set but WordCount still 0
		/// returns false, while an empty Notes never blocks it.
		/// </summary>
		public bool IsComplete()
		{
			return ((DataSet != 0) &&
			        !String.IsNullOrEmpty(DataSetName) &&
			        !String.IsNullOrEmpty(SkillName) &&
			        !String.IsNullOrEmpty(GradeLevel) &&
			        !String.IsNullOrEmpty(BookTitle) &&
			        !String.IsNullOrEmpty(AuthorName) &&
			        !String.IsNullOrEmpty(ReadingPassage) &&
			        !String.IsNullOrEmpty(RecordingName) &&
			        (FontSize != 0) &&
			        (WordCount != 0));
		}
	}
}
