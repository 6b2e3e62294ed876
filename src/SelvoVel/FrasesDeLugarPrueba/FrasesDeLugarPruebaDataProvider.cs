/*
 * Builds the data for one dataset of a drag-and-place activity: target items, each with one
 * correct hotspot, plus distractor hotspots. The data comes either from a fixed in-code set or
 * from JSON read through the injected IDynamicDataProvider. GetDatasetData reads whatever JSON the
 * provider holds; the JSON constructor loads that JSON before any method runs.
 * GetBackgroundObjects returns fixed name-to-number tables for datasets 1–8, and SpecialCase flags
 * fixed dataset/item pairs.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FrasesDeLugarPrueba
{
	public class FrasesDeLugarPruebaDataProvider
	{
		/// <summary>
		/// Shared JSON source, used by the JSON constructor and by GetDatasetData.
		/// </summary>
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public FrasesDeLugarPruebaDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		public FrasesDeLugarPruebaDataProvider(String json, IDynamicDataProvider dynamicDataProvider)
			: this(dynamicDataProvider)
		{
			// The chained constructor runs first, so the provider is already assigned when
			// LoadJson is called.
			_dynamicDataProvider.LoadJson(json);
		}

		//implemented to run off of pre-scratched data
		public FrasesDeLugarPruebaDatasetData GetScratchDatasetData(int dataset)
		{
			// The dataset argument only sets DatasetNum; any number gets the same four targets and
			// four distractors, and every target uses "glue" as its PlacedGraphic.
			var retVal = new FrasesDeLugarPruebaDatasetData
			{
				DatasetNum = dataset,
				TargetItems = new List<FrasesDeLugarPruebaTargetData>(),
				DistractorHotspots = new List<FrasesDeLugarPruebaHotspotData>(),
			};
			// HotspotZCoord is never set here, so it keeps its default; coordinates may be
			// negative, as the -50 X below shows.
			var hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_1",
				HotspotGraphic = "highlight",
				HotspotXCoord = 0,
				HotspotYCoord = 0,
			};
			var target = new FrasesDeLugarPruebaTargetData
			{
				SkillName = "FDLP_glue",
				TargetGraphic = "glue",
				PlacedGraphic = "glue",
				TimeOutAudio = "FDLA_stem_1",
				IncorrectLocationAudio = "FDLA_stem_11",
				IncorrectItemAudio = "FDLA_incorrect_1",
				ForceCorrectItemAudio = "FDLA_correct_1",
				CorrectHotspot = new List<FrasesDeLugarPruebaHotspotData>(),
			};
			target.CorrectHotspot.Add(hotspot);
			retVal.TargetItems.Add(target);
			// Assigning new objects to the reused variables leaves the hotspot and target already
			// added untouched, so every list entry is a distinct object.
			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_2",
				HotspotGraphic = "highlight",
				HotspotXCoord = 505,
				HotspotYCoord = 485,
			};
			target = new FrasesDeLugarPruebaTargetData
			{
				SkillName = "FDLP_crayon",
				TargetGraphic = "crayon",
				PlacedGraphic = "glue",
				TimeOutAudio = "FDLA_stem_2",
				IncorrectLocationAudio = "FDLA_stem_12",
				IncorrectItemAudio = "FDLA_incorrect_2",
				ForceCorrectItemAudio = "FDLA_correct_2",
				CorrectHotspot = new List<FrasesDeLugarPruebaHotspotData>(),
			};
			target.CorrectHotspot.Add(hotspot);
			retVal.TargetItems.Add(target);
			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_3",
				HotspotGraphic = "highlight",
				HotspotXCoord = 415,
				HotspotYCoord = 525,
			};
			target = new FrasesDeLugarPruebaTargetData
			{
				SkillName = "FDLP_painting",
				TargetGraphic = "painting",
				PlacedGraphic = "glue",
				TimeOutAudio = "FDLA_stem_3",
				IncorrectLocationAudio = "FDLA_stem_13",
				IncorrectItemAudio = "FDLA_incorrect_3",
				ForceCorrectItemAudio = "FDLA_correct_3",
				CorrectHotspot = new List<FrasesDeLugarPruebaHotspotData>(),
			};
			target.CorrectHotspot.Add(hotspot);
			retVal.TargetItems.Add(target);
			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_4",
				HotspotGraphic = "highlight",
				HotspotXCoord = -50,
				HotspotYCoord = 475,
			};
			target = new FrasesDeLugarPruebaTargetData
			{
				SkillName = "FDLP_pen",
				TargetGraphic = "pen",
				PlacedGraphic = "glue",
				TimeOutAudio = "FDLA_stem_4",
				IncorrectLocationAudio = "FDLA_stem_14",
				IncorrectItemAudio = "FDLA_incorrect_4",
				ForceCorrectItemAudio = "FDLA_correct_4",
				CorrectHotspot = new List<FrasesDeLugarPruebaHotspotData>(),
			};
			target.CorrectHotspot.Add(hotspot);
			retVal.TargetItems.Add(target);
			//Distractors

			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_5",
				HotspotGraphic = "highlight",
				HotspotXCoord = 225,
				HotspotYCoord = 510,
			};
			retVal.DistractorHotspots.Add(hotspot);
			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_6",
				HotspotGraphic = "highlight",
				HotspotXCoord = 500,
				HotspotYCoord = 395,
			};
			retVal.DistractorHotspots.Add(hotspot);
			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_7",
				HotspotGraphic = "highlight",
				HotspotXCoord = 575,
				HotspotYCoord = 445,
			};
			retVal.DistractorHotspots.Add(hotspot);
			hotspot = new FrasesDeLugarPruebaHotspotData
			{
				HotspotAudio = "FDLA_end_8",
				HotspotGraphic = "highlight",
				HotspotXCoord = 45,
				HotspotYCoord = 535,
			};
			retVal.DistractorHotspots.Add(hotspot);

			return retVal;
		}

		public FrasesDeLugarPruebaDatasetData GetDatasetData(int dataset)
		{
			var Json = _dynamicDataProvider.GetDatasetJson(dataset);
			// DatasetNum comes from the JSON "Dataset" value, not from the argument, so the two
			// can differ.
			var specsDatasetNum = Convert.ToInt32(Json["Dataset"]);

			var datasetData = new FrasesDeLugarPruebaDatasetData
			{
				DatasetNum = specsDatasetNum,
				TargetItems = new List<FrasesDeLugarPruebaTargetData>(),
				DistractorHotspots = new List<FrasesDeLugarPruebaHotspotData>()
			};

			// If "QuestionInfos" converts to null, the result keeps its empty lists.
			var rawtargets = _dynamicDataProvider.ToArrayOfDictionaries(Json["QuestionInfos"]);
			if (rawtargets != null)
			{
				foreach (var t in rawtargets)
				{
					// Each question info gets a fresh target and hotspot, filled field by field
					// from its QuestionItems according to each item's Description; descriptions
					// that match no case are ignored.
					var target = new FrasesDeLugarPruebaTargetData();
					var hotspot = new FrasesDeLugarPruebaHotspotData();
					var targetItems = _dynamicDataProvider.ToArrayOfDictionaries(t["QuestionItems"]);
					// A question whose items convert to null adds nothing to the result.
					if (targetItems != null)
						foreach (var ti in targetItems)
						{
							switch (ti["Description"].ToString())
							{
								case "Skill Name":
									// The `as string` cast gives null when Text is not a string.
									target.SkillName = ti["Text"] as string;
									break;
								case "Hotspot Graphic":
									hotspot.HotspotGraphic = ti["Text"] as string;
									break;
								case "Hotspot Location Audio":
									hotspot.HotspotAudio = ti["Text"] as string;
									break;
								case "Hotspot X Coord":
									// Convert.ToInt32 turns a null Text into 0 and throws
									// FormatException on non-numeric text.
									hotspot.HotspotXCoord = Convert.ToInt32(ti["Text"]);
									break;
								case "Hotspot Y Coord":
									hotspot.HotspotYCoord = Convert.ToInt32(ti["Text"]);
									break;
								case "Hotspot Z Coord":
									hotspot.HotspotZCoord = Convert.ToInt32(ti["Text"]);
									// The choice depends on item count, not item order. For
									// example, a question with five items (graphic, audio, X, Y,
									// Z) adds its hotspot as a distractor here. The hotspot is
									// added by reference, so items listed after Z Coord still
									// change it.
									if (targetItems.Length < 6)//for some of the datasets this will catch an extra distractor and add an extra distractor hotspot
									{
										datasetData.DistractorHotspots.Add(hotspot);
									}
									break;
								case "Target Graphic":
									target.TargetGraphic = ti["Text"] as string;
									break;
								case "Placed Graphic":
									target.PlacedGraphic = ti["Text"] as string;
									break;
								case "Time Out Audio":
									target.TimeOutAudio = ti["Text"] as string;
									break;
								case "Incorrect Location Audio":
									target.IncorrectLocationAudio = ti["Text"] as string;
									break;
								case "Incorrect Item Audio":
									target.IncorrectItemAudio = ti["Text"] as string;
									break;
								// This case commits the target, so order matters: a question with
								// no Force Correct Item Audio item is dropped, and any items after
								// it still change the target and hotspot already added.
								case "Force Correct Item Audio":
									target.ForceCorrectItemAudio = ti["Text"] as string;
									target.CorrectHotspot = new List<FrasesDeLugarPruebaHotspotData>();
									target.CorrectHotspot.Add(hotspot);
									datasetData.TargetItems.Add(target);
									break;
							}
						}
				}
			}

			return datasetData;
		}

		//implemented to run off of pre-scratched data
		public Dictionary<string, int> GetBackgroundObjects(int dataset)
		{
			// Dataset numbers outside 1–8 return an empty dictionary. The values run from 0 to 3,
			// and each "_back" or "_backlegs" piece has a lower value than its front piece (ds6
			// box 3, box_back 2).
			Dictionary<string, int> retVal = new Dictionary<string, int>();


			// Add throws on a duplicate key, so each name may appear only once within a case.
			switch (dataset)
			{
				case 1:
					retVal.Add("fdl3_ds1_camera", 1);
					retVal.Add("fdl3_ds1_chair", 1);
					retVal.Add("fdl3_ds1_chair_backlegs", 0);
					retVal.Add("fdl3_ds1_table", 1);
					retVal.Add("fdl3_ds1_table_backlegs", 0);
					break;
				case 2:
					retVal.Add("fdl3_ds2_backpack", 2);
					retVal.Add("fdl3_ds2_chair", 1);
					retVal.Add("fdl3_ds2_chair_backlegs", 0);
					retVal.Add("fdl3_ds2_table", 1);
					retVal.Add("fdl3_ds2_table_backlegs", 0);
					retVal.Add("fdl3_ds2_teacher", 1);
					break;
				case 3:
					retVal.Add("fdl3_ds3_boxes", 1);
					retVal.Add("fdl3_ds3_computer", 2);
					retVal.Add("fdl3_ds3_table", 1);
					retVal.Add("fdl3_ds3_table_backlegs", 0);
					retVal.Add("fdl3_ds3_teacher", 1);
					retVal.Add("fdl3_ds3_plant", 1);
					break;
				case 4:
					retVal.Add("fdl3_ds4_box", 1);
					retVal.Add("fdl3_ds4_chair1", 1);
					retVal.Add("fdl3_ds4_chair1_backlegs", 0);
					retVal.Add("fdl3_ds4_chair2", 1);
					retVal.Add("fdl3_ds4_chair2_backlegs", 0);
					retVal.Add("fdl3_ds4_computer", 2);
					retVal.Add("fdl3_ds4_table", 1);
					retVal.Add("fdl3_ds4_table_backlegs", 0);
					break;
				case 5:
					retVal.Add("fdl3_ds5_backpack", 1);
					retVal.Add("fdl3_ds5_backpack_back", 0);
					retVal.Add("fdl3_ds5_box", 1);
					retVal.Add("fdl3_ds5_box_back", 0);
					retVal.Add("fdl3_ds5_chair", 1);
					retVal.Add("fdl3_ds5_chair_backlegs", 0);
					retVal.Add("fdl3_ds5_table", 1);
					retVal.Add("fdl3_ds5_table_backlegs", 0);
					retVal.Add("fdl3_ds5_teacher", 0);
					break;
				case 6:
					retVal.Add("fdl3_ds6_backpack", 1);
					retVal.Add("fdl3_ds6_backpack_back", 0);
					retVal.Add("fdl3_ds6_box", 3);
					retVal.Add("fdl3_ds6_box_back", 2);
					retVal.Add("fdl3_ds6_chair", 1);
					retVal.Add("fdl3_ds6_chair_backlegs", 0);
					retVal.Add("fdl3_ds6_table", 1);
					retVal.Add("fdl3_ds6_table_backlegs", 0);
					retVal.Add("fdl3_ds6_teacher", 1);
					retVal.Add("fdl3_ds6_computer", 2);
					break;
				case 7:
					retVal.Add("fdl3_ds7_cup", 2);
					retVal.Add("fdl3_ds7_chair", 1);
					retVal.Add("fdl3_ds7_chair_backlegs", 0);
					retVal.Add("fdl3_ds7_table", 1);
					retVal.Add("fdl3_ds7_table_backlegs", 0);
					retVal.Add("fdl3_ds7_teacher", 1);
					retVal.Add("fdl3_ds7_computer", 2);
					retVal.Add("fdl3_ds7_greenbook", 1);
					retVal.Add("fdl3_ds7_redbook", 1);
					retVal.Add("fdl3_ds7_plant", 1);
					break;
				case 8:
					retVal.Add("fdl3_ds8_backpack", 3);
					retVal.Add("fdl3_ds8_backpack_back", 2);
					retVal.Add("fdl3_ds8_box", 1);
					retVal.Add("fdl3_ds8_box_back", 0);
					retVal.Add("fdl3_ds8_chair", 1);
					retVal.Add("fdl3_ds8_chair_backlegs", 0);
					retVal.Add("fdl3_ds8_table", 1);
					retVal.Add("fdl3_ds8_table_backlegs", 0);
					retVal.Add("fdl3_ds8_tinybox", 0);
					retVal.Add("fdl3_ds8_computer", 2);
					break;
			}

			return retVal;
		}

		public bool SpecialCase(int dataset, int itemNum)
		{
			// True for item 3 in datasets 2, 4, 5, 6 and 8, and for item 0 in dataset 7. For
			// example, (4, 3) is true, while (3, 3) and (7, 3) are false.
			if (itemNum == 3 && (dataset == 2 || dataset == 4 || dataset == 5 || dataset == 6 || dataset == 8))
			{
				return true;
			}
			if (dataset == 7 && itemNum == 0)
			{
				return true;
			}
			return false;
		}
	}
}
