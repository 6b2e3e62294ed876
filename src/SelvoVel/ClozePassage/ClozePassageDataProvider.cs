/*
 * Loads cloze-passage datasets from JSON held by a dynamic data provider and maps each one into a
 * title, a passage and one options record per item. The JSON constructor chains to the
 * provider-only constructor first, so the provider is stored before any JSON is loaded into it.
 * GetDatasetData reads the dataset keyed by its number and converts the "ItemInfo" entries into
 * records. GetPrototypeText supplies fixed sample text in which underscores mark the blanks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ClozePassage
{
	public class ClozePassageDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public ClozePassageDataProvider (IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// The chained constructor runs first, so _dynamicDataProvider is already assigned when
		/// LoadJson is called.
		/// </summary>
		public ClozePassageDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public ClozePassageDatasetData GetDatasetData (int dataSet)
		{
			// Datasets are keyed by the number's string form, so dataset 3 is looked up as "3"; a
			// missing "ItemInfo", "Title" or "Passage" key in the returned dictionary throws
			// KeyNotFoundException.
			var data = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSet.ToString());
			// Each item entry becomes one record; every "L" is removed before parsing, so "L12"
			// gives ItemNumber 12, while any other non-digit text makes int.Parse throw.
			List<ClozePassageOptionsData> passageOptionss = _dynamicDataProvider.ToArrayOfDictionaries(data["ItemInfo"]).Select(kvpDict => new ClozePassageOptionsData  
				{
					ItemNumber = int.Parse(kvpDict["ItemNumber"].ToString().Replace("L","")),
					Target = kvpDict["Target"].ToString(),
					OptionOrder = kvpDict["OptionOrder"].ToString(),
					SkillStrategyType = kvpDict["SkillStrategyType"].ToString(),
					SkillWordType = kvpDict["SkillWordType"].ToString(),
					SkillGrammaticalIssue = kvpDict["SkillGrammaticalIssue"].ToString()
				}).ToList();



			return new ClozePassageDatasetData
				{
					Title = data["Title"].ToString(),
					Passage = data["Passage"].ToString(),
					ItemInfo = passageOptionss
				};

		}

		/// <summary>
		/// The first element is the title; the second and third are two versions of the passage
		/// with blanks at different words, and only the third uses newline breaks.
		/// </summary>
		public static List<String> GetPrototypeText() {
			return new List<String>{"A Trip to the National Air and Space Museum", "Over the summer, my family went on a trip to Washington, DC. That’s the city where the _ of the United States lives! But we didn’t visit the president’s house like I wanted to. My mom _ me we were going to a museum.        “A museum?” I said. That _ boring.         My mom said that we were going to a special museum. She said it was _ with things that fly. I thought about a museum filled with bugs and birds. That didn’t sound like _ to me. But when we got there, I saw that I was wrong. It wasn’t a _ filled with bugs or _. It was a museum filled with airplanes and rockets! There were a lot of _ things to see at the _. My favorite was the Wright Flyer. The Wright Flyer was the first _ that ever flew in the _. It was big, but it wasn’t as _ as the airplanes people _ in now. It didn’t look the same as new airplanes. The _ were made out of _ and cloth. They looked a little bit like the kite my class made at school last year. I _ visiting the _. It was a lot of fun. I can’t wait to go back!", "Over the summer, my family went on a trip to Washington, DC. That’s _ city where the president of _ United States lives! But we didn’t visit _ president’s house like I wanted to. _ mom told me we were going _ a museum. \n\n“A museum?” I said. _ sounded boring.  \n\nMy mom said that _ were going to a special museum. _ said it was filled with things _ fly. I thought about a museum _ with bugs and birds. That didn’t _ like fun to me. But when _ got there, I saw that I _ wrong. It wasn’t a museum filled _ bugs or birds. It was a museum _ with airplanes and rock!\n\nThere _ a lot of fun things to _ at the museum. My favorite was _ Wright Flyer. The Wright Flyer was _ first airplane that ever flew in _ air. It was big, but it wasn’t _ big as the airplanes people _ in now. It didn’t look the _ as new airplanes. The wings were _ out of wood and cloth. They _ a little bit like the kite _ class made at school last year.\n\n_ loved visiting the museum. It was _ lot of fun. I can’t wait to go back!\n"};
		}
	}
}
