/*
 * Holds one cause-and-effect dataset: number, name, grade and skill plus a list of LostCauseData
 * questions. Each question keeps its passage, selectable phrases as raw and corrected pairs,
 * expected cause and effect counts, the cause and effect answers, signal words with the correct
 * subset, and an audio file name. Constructors seed empty values and -1 counts, callers fill them,
 * and IsComplete at both levels checks that every piece is present and that answers appear among
 * corrected selectables or signals. The _DESC and _COL constants name and index fourteen columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTix.DynamicDataPOCOs
{
	public class LostCauseDataCollection
	{
		public const string DATA_SET_DESC = "Data Set";
		public const string DATA_SET_NAME_DESC = "Data Set Name";
		public const string GRADE_LEVEL_DESC = "Grade Level";
		public const string SKILL_NAME_DESC = "Skill Name";
		public const string PASSAGE_DESC = "Passage";
		public const string SELECTABLES_DESC = "Selectables";
		public const string CORRECTED_SELECTABLES_DESC = "Corrected Selectables";
		public const string CAUSE_COUNT_DESC = "Cause Count";
		public const string EFFECT_COUNT_DESC = "Effect Count";
		public const string CAUSES_DESC = "Causes";
		public const string EFFECTS_DESC = "Effects";
		public const string SELECTABLE_SIGNALS_DESC = "Selectable Signals";
		public const string CORRECT_SIGNALS_DESC = "Correct Signals";
		public const string PASSAGE_AUDIO_FILE_DESC = "PassageAudioFile";

		public const int DATA_SET_COL = 0;
		public const int DATA_SET_NAME_COL = 1;
		public const int GRADE_LEVEL_COL = 2;
		public const int SKILL_NAME_COL = 3;
		public const int PASSAGE_COL = 4;
		public const int SELECTABLES_COL = 5;
		public const int CORRECTED_SELECTABLES_COL = 6;
		public const int CAUSE_COUNT_COL = 7;
		public const int EFFECT_COUNT_COL = 8;
		public const int CAUSES_COL = 9;
		public const int EFFECTS_COL = 10;
		public const int SELECTABLE_SIGNALS_COL = 11;
		public const int CORRECT_SIGNALS_COL = 12;
		public const int PASSAGE_AUDIO_FILE_COL = 13;
		public const int COLUMN_COUNT = 14;

		public int DataSet { get; private set; }

		public string DataSetName { get; set; }

		public string GradeLevel { get; set; }

		public string SkillName { get; set; }

		public List<LostCauseData> Questions;

		public LostCauseDataCollection(int dataSet)
		{
			DataSet = dataSet;
			DataSetName = "";
			GradeLevel = "";
			SkillName = "";
			Questions = new List<LostCauseData>();
		}

		public bool IsComplete()
		{
			// Besides the header fields, needs at least one question, since All alone is true for
			// an empty list, and every question complete.
			return	((DataSet != 0) &&
					!String.IsNullOrEmpty(DataSetName) &&
					!String.IsNullOrEmpty(SkillName) &&
					!String.IsNullOrEmpty(GradeLevel) &&
					Questions.Any() &&
					Questions.All(x => x.IsComplete()));
		}

		public class LostCauseData
		{
			public string Passage { get; set; }

			/// <summary>
			/// Each pair holds raw text as Key and its corrected form as Value; the two properties
			/// below project one side each.
			/// </summary>
			public List<KeyValuePair<string, string>> Selectables { get; private set; }

			/// <summary>
			/// Builds a new list from the pairs on each read, so changing the returned list does
			/// not change Selectables.
			/// </summary>
			public List<string> SelectablesRaw
			{
				get { return Selectables.Select(x => x.Key).ToList(); }
			}

			public List<string> SelectablesCorrected
			{
				get { return Selectables.Select(x => x.Value).ToList(); }
			}

			public int CauseCount { get; set; }

			public int EffectCount { get; set; }

			public List<string> Causes { get; private set; }

			public List<string> Effects { get; private set; }

			public List<string> SelectableSignals { get; private set; }

			public List<string> CorrectSignals { get; private set; }

			public string PassageAudioFile { get; set; }


			public LostCauseData()
			{
				Passage = "";
				Selectables = new List<KeyValuePair<string, string>>();
				// -1 marks a count not yet set and IsComplete rejects it, while 0 passes as a real
				// count.
				CauseCount = -1;
				EffectCount = -1;
				Causes = new List<string>();
				Effects = new List<string>();
				SelectableSignals = new List<string>();
				CorrectSignals = new List<string>();
				PassageAudioFile = "";
			}

			/// <summary>
			/// Causes and Effects must be non-empty and found in SelectablesCorrected, and
			/// CorrectSignals in SelectableSignals. For example, with the pair ("wind blew", "the
			/// wind blew"), the cause "the wind blew" passes but "wind blew" fails, since only
			/// corrected values are matched. Counts are checked only against -1, never against list
			/// sizes.
			/// </summary>
			public bool IsComplete()
			{
				return (!String.IsNullOrEmpty(Passage) &&
						Selectables.Any() &&
						(CauseCount != -1) &&
						(EffectCount != -1) &&
						Causes.Any() &&
						Causes.All(x => SelectablesCorrected.Contains(x)) &&
						Effects.Any() &&
						Effects.All(x => SelectablesCorrected.Contains(x)) &&
						SelectableSignals.Any() &&
						CorrectSignals.Any() &&
						CorrectSignals.All(x => SelectableSignals.Contains(x)) &&
						!String.IsNullOrEmpty(PassageAudioFile)
				       );
			}

			public string GetRawFromCorrectedSelectable(string correctedSelectable)
			{
				// Single throws when no pair or more than one pair has this corrected value, so
				// exactly one match is required.
				return Selectables.Single(x => x.Value == correctedSelectable).Key;
			}

			public string GetCorrectedFromRawSelectable(string rawSelectable)
			{
				// Reverse lookup by raw Key; as above, zero or duplicate matches throw.
				return Selectables.Single(x => x.Key == rawSelectable).Value;
			}
		}
	}
}
