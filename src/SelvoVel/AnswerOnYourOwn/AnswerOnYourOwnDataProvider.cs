/*
 * Builds Answer On Your Own question sets from the dynamic JSON data held by the wrapped provider.
 * GetAOYODatasetData scans the dataset objects for the requested number and converts each question
 * dictionary into typed question data. Each question also gets feedback content chosen by its
 * FeedbackType, and Venn diagram texts when present. Questions are read from whatever JSON the
 * provider currently holds, whether it came from the json constructor or from LoadTimeToReadJson.
 * Passage reading and the shared provider field come from TimeToReadDataProvider.
 */
using System;
using System.Collections.Generic;
using SelvoVel.TimeToRead;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AnswerOnYourOwn
{
	public class AnswerOnYourOwnDataProvider : TimeToReadDataProvider
	{
		/// <summary>
		/// Compared with the base class's CurrentlyLoadedJsonFile and handed to LoadJsonFile when
		/// the two differ.
		/// </summary>
		static string TimeToReadJsonPath = "DynamicData/TimeToRead.json";

		public AnswerOnYourOwnDataProvider (IDynamicDataProvider dynamicDataProvider)
			: base (dynamicDataProvider)
		{
		}

		public AnswerOnYourOwnDataProvider (string json, IDynamicDataProvider dynamicDataProvider)
			: base (json, dynamicDataProvider)
		{
		}

		public void LoadTimeToReadJson ()
		{
			// Reloads only when the recorded file name differs from this path; that property has a
			// private setter in the base class, so this method does not update it.
			if (CurrentlyLoadedJsonFile != TimeToReadJsonPath) {
				DynamicDataProvider.LoadJsonFile (TimeToReadJsonPath);
			}
		}

		/// <summary>
		/// If no dataset matches, Questions is an empty list rather than null.
		/// </summary>
		public AnswerOnYourOwnDatasetData GetAOYODatasetData (int datasetNum)
		{
			return new AnswerOnYourOwnDatasetData () {
				Dataset = datasetNum,
				Questions = GetListOfQuestions (datasetNum)
			};
		}

		/// <summary>
		/// Linear scan that stops at the first matching dataset, so a duplicate dataset number
		/// later in the array is ignored. For example, with datasets 1, 2, 2 and datasetNum 2, only
		/// index 1 is read. A match whose Questions value converts to null yields an empty list.
		/// </summary>
		List<AnswerOnYourOwnQuestionData> GetListOfQuestions (int datasetNum)
		{
			var questionsList = new List<AnswerOnYourOwnQuestionData> ();

			var datasetDictionaries = DynamicDataProvider.GetDatasetObjects ();
			for (int i = 0; i < datasetDictionaries.Length; i++) {
				var datasetDictionary = datasetDictionaries [i];
				var dataset = Convert.ToInt32 (datasetDictionary ["Dataset"]);
				if (dataset == datasetNum) {
					var questionDicts = DynamicDataProvider.ToArrayOfDictionaries (datasetDictionary ["Questions"]);
					if (questionDicts != null) {
						for (int j = 0; j < questionDicts.Length; j++) {
							questionsList.Add (ConvertDictionaryToQuestionData (questionDicts [j]));
						}
					}
					break;
				}
			}

			return questionsList;
		}

		/// <summary>
		/// Required keys are read with the Dictionary indexer, which throws KeyNotFoundException
		/// when a key is absent. String fields use "as", so non-string values become null, and
		/// numeric fields given a null value convert to 0.
		/// </summary>
		AnswerOnYourOwnQuestionData ConvertDictionaryToQuestionData (Dictionary<string, object> questionDictionary)
		{
			var questionData = new AnswerOnYourOwnQuestionData ();
			questionData.Dataset = Convert.ToInt32 (questionDictionary ["Dataset"]);
			questionData.Question = questionDictionary ["Question"] as string;
			questionData.StartingPageNumber = Convert.ToInt32 (questionDictionary ["StartingPageNumber"]);
			questionData.CorrectAnswer = questionDictionary ["CorrectAnswer"] as string;
			questionData.Distractor1 = questionDictionary ["Distractor1"] as string;
			questionData.Distractor2 = questionDictionary ["Distractor2"] as string;
			questionData.Feedback1MediaName = questionDictionary ["Feedback1MediaName"] as string;
			questionData.HasFeedback1B = Convert.ToBoolean (questionDictionary ["HasFeedback1B"]);
			// The Feedback1BMediaName key is only read when the flag is true, so it may be missing
			// otherwise.
			if (questionData.HasFeedback1B)
				questionData.Feedback1BMediaName = questionDictionary ["Feedback1BMediaName"] as string;
			
			questionData.FeedbackType = questionDictionary ["FeedbackType"] as string;
			// Matching is case-insensitive through ToLower, and at most one of Words, Sentences or
			// GraphicOverlay is filled. Their keys are required only for the matching type, and an
			// unknown type leaves all three unset.
			if (questionData.FeedbackType != null) {
				switch (questionData.FeedbackType.ToLower ()) 
				{
				case "words":
					var wordsDictionaries = DynamicDataProvider.ToArrayOfDictionaries (questionDictionary ["Words"]);
					questionData.Words = GetWordTextAudios (wordsDictionaries);
					break;
				case "sentence":
					var sentenceDictionaries = DynamicDataProvider.ToArrayOfDictionaries (questionDictionary ["Sentences"]);
					questionData.Sentences = GetSentenceTextAudios (sentenceDictionaries);
					break;
				case "graphic":
					var graphicDictionary = DynamicDataProvider.ToDictionary (questionDictionary ["GraphicOverlay"]);
					questionData.GraphicOverlay = GetGraphicOverlay (graphicDictionary);
					break;
				default:
					break;
				}
			}

			// The VennDiagramTexts key must exist, but when its value converts to null the
			// property stays unset.
			var vennDiagramDictionary = DynamicDataProvider.ToDictionary (questionDictionary ["VennDiagramTexts"]);
			if (vennDiagramDictionary != null) {
				questionData.VennDiagramTexts = GetVennDiagramText (vennDiagramDictionary);
			}

			return questionData;
		}

		/// <summary>
		/// Texts stays null when the source converts to null. Otherwise entries that are not
		/// strings become "", so the array keeps the source length with no null elements; for
		/// example, ["a", 5, null] becomes ["a", "", ""].
		/// </summary>
		VennDiagramText GetVennDiagramText (Dictionary<string, object> vennDiagramDictionary)
		{
			var vennText = new VennDiagramText ();
			vennText.LeftHeading = vennDiagramDictionary ["LeftHeading"] as string;
			vennText.RightHeading = vennDiagramDictionary ["RightHeading"] as string;
			var texts = DynamicDataProvider.ToObjectArray (vennDiagramDictionary ["Texts"]);
			if (texts != null) {
				vennText.Texts = new string[texts.Length];
				for (int i = 0; i < texts.Length; i++) {
					vennText.Texts [i] = texts [i] as string;
					if (vennText.Texts [i] == null)
						vennText.Texts [i] = "";
				}
			}
			return vennText;
		}

		/// <summary>
		/// A null array yields an empty list. Each entry must carry AudioName, Text and Page keys,
		/// and a null Page converts to 0.
		/// </summary>
		List<TextAudio> GetWordTextAudios (Dictionary<string, object>[] wordsArray)
		{
			var textAudios = new List<TextAudio> ();
			if (wordsArray != null) {
				for (int i = 0; i < wordsArray.Length; i++) {
					var textAudio = new TextAudio ();
					textAudio.AudioName = wordsArray [i] ["AudioName"] as string;
					textAudio.Text = wordsArray [i] ["Text"] as string;
					textAudio.Page = Convert.ToInt32 (wordsArray [i] ["Page"]);
					textAudios.Add (textAudio);
				}
			}
			return textAudios;
		}

		List<TextAudio> GetSentenceTextAudios (Dictionary<string, object>[] sentencesArray)
		{
			var textAudios = new List<TextAudio> ();
			if (sentencesArray != null) {
				for (int i = 0; i < sentencesArray.Length; i++) {
					var textAudio = new TextAudio ();
					textAudio.AudioName = sentencesArray [i] ["AudioName"] as string;
					textAudio.Text = sentencesArray [i] ["Text"] as string;
					textAudio.Page = Convert.ToInt32 (sentencesArray [i] ["Page"]);
					textAudios.Add (textAudio);
				}
			}
			return textAudios;
		}

		/// <summary>
		/// A null dictionary still returns a GraphicAudio, with default fields, rather than null.
		/// </summary>
		GraphicAudio GetGraphicOverlay (Dictionary<string, object> graphicArray)
		{
			var flashTextAudio = new GraphicAudio ();
			if (graphicArray!=null) {
				flashTextAudio.AudioName = graphicArray ["AudioName"] as string;
				flashTextAudio.Text = graphicArray ["Text"] as string;
				flashTextAudio.Page = Convert.ToInt32 (graphicArray ["Page"]);
				flashTextAudio.GraphicName = graphicArray ["GraphicName"] as string;
			}
			return flashTextAudio;
		}

		AnswerOnYourOwnFeedBack2Type ConvertStringToFeedbackType (string typeString)
		{
			switch (typeString.ToLower ())
			{
			case "words":
				return AnswerOnYourOwnFeedBack2Type.Words;
			case "sentence":
				return AnswerOnYourOwnFeedBack2Type.Sentence;
			case "graphic":
				return AnswerOnYourOwnFeedBack2Type.Graphic;
			default:
				return AnswerOnYourOwnFeedBack2Type.None;
			}
		}
	}
}
