/*
 * Builds the list of spelling-word records for a numbered data set, either from one fixed tutorial
 * entry or from JSON-backed dynamic data. Callers construct it with a dynamic data provider,
 * optionally passing JSON that is loaded at once, then call GetWordsForDataSet for each set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ReadyToSpell
{
	public class ReadyToSpellDataProvider
	{
		/// <summary>
		/// Data set number that skips the dynamic data and yields one built-in word.
		/// </summary>
		public const int TUTORIAL = 0;

		readonly IDynamicDataProvider _dynamicDataProvider;

		public ReadyToSpellDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		public ReadyToSpellDataProvider(string json, IDynamicDataProvider dynamicDataProvider  )
			: this(dynamicDataProvider)
		{
			// Runs after the chained constructor has stored the provider, so the field is already
			// set here.
			_dynamicDataProvider.LoadJson(json);
		}

		public List<ReadyToSpellData> GetWordsForDataSet(int dataSetNum)
		{
			if (dataSetNum == TUTORIAL)
			{
				return new List<ReadyToSpellData> { new ReadyToSpellData() { TargetWord = "dad", SkillName = "dad_spell", TargetAudio = "RTS_49_alex", Letters = "savgderd", FirstWordInstruction = "RTS_13_alex", StretchAudio = "na", PreviousTargetWord = "na", WordFamily = "na", ReminderAudio = "na", FeedbackAudio="na", WordFamilyPrefixOrSuffix="na" } };
			}

			// Data sets are keyed by the number as invariant-culture text, so 3 becomes "3".
			var data = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));

			var dataItems = _dynamicDataProvider.ToArrayOfDictionaries(data["Words"]);


			// Each field is read by key and cast to string, so every item needs all eleven keys
			// with string or null values.
			return dataItems.Select(x => new ReadyToSpellData
				{
					TargetWord = (string)x["TargetWord"],
					SkillName = (string)x["SkillName"],
					TargetAudio = (string)x["TargetAudio"],
					Letters = (string)x["Letters"],
					FirstWordInstruction = (string)x["FirstWordInstruction"],
					StretchAudio = (string)x["StretchAudio"],
					PreviousTargetWord = (string)x["PreviousTargetWord"],
					WordFamily = (string)x["WordFamily"],
					ReminderAudio = (string)x["ReminderAudio"],
					FeedbackAudio = (string)x["FeedbackAudio"],
					WordFamilyPrefixOrSuffix = (string)x["WordFamilyPrefixOrSuffix"]
				})
				.ToList();
		}
	}
}
