/*
 * Turns the dataset JSON held by an IDynamicDataProvider into a TuneInData object. The
 * two-argument constructor loads a JSON string into the provider first; with the one-argument
 * constructor, whatever the provider already holds is read. GetDatasetData looks up one dataset's
 * entry and walks its QuestionInfos list, filling one TuneInQuestionData per entry from that
 * entry's QuestionItems. Each item's QuestionItemType number picks the field it sets, and for
 * distractor, grade and info items the Description string then picks the field within that type.
 * The provider is the only state the class keeps.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.TuneIn
{
    /// <summary>
    /// Builds quiz questions for one dataset from typed question items in the dataset JSON.
    /// </summary>
    public class TuneInDataProvider
    {
        /// <summary>
        /// Kept for the object's lifetime; every lookup in GetDatasetData goes through it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public TuneInDataProvider( IDynamicDataProvider dynamicDataProvider )
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first, so the field is set before LoadJson is called on
        /// it.
        /// </summary>
        public TuneInDataProvider( string json, IDynamicDataProvider dynamicDataProvider )
            : this( dynamicDataProvider )
        {
            _dynamicDataProvider.LoadJson( json );
        }

        public TuneInData GetDatasetData( int dataset )
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson( dataset );

            // The Dataset value goes through Convert.ToInt32, so a stored 12 and a stored "12"
            // both give 12.
            var tuneInData = new TuneInData
            {
                Dataset = Convert.ToInt32( datasetJson[ "Dataset" ] ),
            };

            var questionInfoJson = _dynamicDataProvider.ToArrayOfDictionaries( datasetJson[ "QuestionInfos" ] );
            // With no question list the result holds only the dataset number.
            if ( questionInfoJson != null )
            {
                // Questions are added in the order they appear in QuestionInfos, one per entry,
                // even if no item filled any of its fields.
                foreach ( Dictionary<string, object> dictionary in questionInfoJson )
                {
                    // A fresh object per entry, so no field carries over from the previous
                    // question, and fields no item sets keep their default values.
                    TuneInQuestionData questionData = new TuneInQuestionData();
                    var questionItemsJson =
                        _dynamicDataProvider.ToArrayOfDictionaries( dictionary[ "QuestionItems" ] );

                    // A question with no item list fails here, since nothing checks for null.
                    foreach ( Dictionary<string, object> questionItemDictionary in questionItemsJson )
                    {
                        // The type is compared as an int against TuneInQuestionItemType, so the
                        // JSON must store the enum's numeric value; text that is not a number
                        // makes Convert.ToInt32 throw.
                        Object questionItemTypeJson = questionItemDictionary[ "QuestionItemType" ];
                        // Items of an unknown type are ignored; when a type repeats, the last one
                        // wins.
                        switch ( Convert.ToInt32( questionItemTypeJson ) )
                        {
                            case ( int )TuneInQuestionItemType.Question:
                                // The as cast gives null instead of throwing when Text is not a
                                // string, for example a bare number.
                                questionData.Question = questionItemDictionary[ "Text" ] as string;
                                break;
                            case ( int )TuneInQuestionItemType.CorrectAnswer:
                                questionData.CorrectAnswer = questionItemDictionary[ "Text" ] as string;
                                break;
                            case ( int )TuneInQuestionItemType.Distractor:
                                // A missing or non-string Description gives null, which matches no
                                // case below, so the item sets nothing.
                                var description = questionItemDictionary[ "Description" ] as string;
                                // Distractors are placed by their Description text; any other text
                                // is ignored.
                                switch ( description )
                                {
                                    case "Distractor 1":
                                        questionData.Distractor1 = questionItemDictionary[ "Text" ] as string;
                                        break;
                                    case "Distractor 2":
                                        questionData.Distractor2 = questionItemDictionary[ "Text" ] as string;
                                        break;
                                    case "Distractor 3":
                                        questionData.Distractor3 = questionItemDictionary[ "Text" ] as string;
                                        break;
                                }
                                break;
                            case ( int )TuneInQuestionItemType.Grade:
                            // Grade and Info items share one lookup keyed by Description, so
                            // either type can fill any of these fields.
                            case ( int )TuneInQuestionItemType.Info:
                                var questionItemDescriptionJson = questionItemDictionary[ "Description" ] as string;
                                switch ( questionItemDescriptionJson )
                                {
                                    case "Grade Level":
                                        // Convert.ToInt32 throws on non-numeric text and gives 0
                                        // for null.
                                        questionData.Grade = Convert.ToInt32( questionItemDictionary[ "Text" ] );
                                        break;
                                    case "Question Word":
                                        questionData.QuestionWord = questionItemDictionary[ "Text" ] as string;
                                        break;
                                    case "Important Words":
                                        questionData.ImportantWords = questionItemDictionary[ "Text" ] as string;
                                        break;
                                    case "Question Type":
                                        questionData.QuestionType = questionItemDictionary[ "Text" ] as string;
                                        break;
                                    case "Feedback Filename":
                                        // The "Feedback Filename" item fills
                                        // FirstIncorrectFeedback.
                                        questionData.FirstIncorrectFeedback = questionItemDictionary[ "Text" ] as string;
                                        break;
                                }
                                break;
                            case ( int )TuneInQuestionItemType.SkillCategory:
                                // SkillCategory and DatasetName items are stored on each question,
                                // so every question keeps its own copy even when all of them share
                                // one dataset.
                                questionData.SkillName = questionItemDictionary[ "Text" ] as string;
                                break;
                            case ( int )TuneInQuestionItemType.DatasetName:
                                questionData.DatasetName = questionItemDictionary[ "Text" ] as string;
                                break;
                        }
                    }
                    tuneInData.QuestionDatas.Add( questionData );
                }
            }
            // A new TuneInData is built on each call, so nothing is cached or shared between
            // datasets or between calls for the same dataset.
            return tuneInData;
        }
    }
}
