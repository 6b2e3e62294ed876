/*
 * Supplies fixed JSON configuration text through three read-only static properties spread over two
 * private nested classes of a partial activity class. Each getter returns C# verbatim string
 * literals, so every JSON quote is written as a doubled quote and the whole text is fixed at build
 * time. The screen-builder script is put together from several literals joined with +, and because
 * every piece is a literal the result is still one constant string. Nothing here parses, validates
 * or caches the text, so an edit that breaks the JSON still compiles and only fails where the text
 * is parsed. The three properties share no state and can be read in any order.
 */
using UnityEngine;

using ValneRex.Attributes;


namespace SelvoVel.ComponentTester
{
    /// <summary>
    /// Test activity that holds two sets of built-in sample data as JSON text. ScreenBuilderData
    /// drives a five-screen lesson on nouns, and HiddenObjectsData configures a hidden-objects
    /// game. Apart from these nested classes the class declares nothing. The key names, value types
    /// and nesting in the text must therefore match whatever reads it, and any change to them has
    /// to be made on both sides together.
    /// </summary>
    public partial class ComponentTester : Activity
    {
        /// <summary>
        /// Pairs the screen script (ActivityData) with the content shown on those screens
        /// (DatasetData). The two are tied only by matching strings, so a rename on one side must
        /// be repeated on the other. The ScreenId values multipleChoice, multipleChoice2,
        /// dragAndDrop and sentenceBuilder match screenIds in ActivityData. The highlightOption
        /// action with targetID "correct" names the answer whose ID is "correct". The changeText
        /// values "person", "place" and "thing" equal the SegmentId values of the sentenceBuilder
        /// entry.
        /// </summary>
        private static class ScreenBuilderData
        {
            /// <summary>
            /// Screen script for the lesson. startScreen is "intro", and each nextScreen names the
            /// following screenId, giving intro → multipleChoice → dragAndDrop → multipleChoice2 →
            /// sentenceBuilder. sentenceBuilder has no nextScreen, so it is the end of the chain.
            /// Renaming a screenId means updating the nextScreen that points at it and every
            /// DatasetData entry with that ScreenId. Actions are tagged by instructionSetSegment:
            /// InstructionStart, FirstIncorrectAnswer, SecondIncorrectAnswer, CorrectAnswer,
            /// SentenceSegmentStarted or InstructionEnd. Within one segment, list position is the
            /// only ordering the data gives. For example, the multipleChoice start disables input,
            /// then highlights, plays and unhighlights options 0, 1 and 2 in turn, and only after
            /// option 2 re-enables input. Every playAudio targetID must be a key of the same set's
            /// audioInstructionBundles, such as "Intro", "firstIncorrect" or "Correct".
            /// </summary>
            public static string ActivityData
            {
                // Returns the same constant literal on every read, with no caching or state.
                // Parsing it and keeping the result is left to the caller.
                get
                {
                    // The returned text is five verbatim literals joined with +, one per
                    // instructionScreens object, plus an opening piece that ends at the array
                    // bracket. Each screen piece except the last ends with "}," so the comma that
                    // separates array elements travels with the piece before it. Adding, removing
                    // or reordering a screen therefore means moving that trailing comma too, and
                    // the final piece must close the array and both outer objects. The lines
                    // starting with // between the pieces are C# comments outside any literal, so
                    // they never appear in the returned text.
                    return @"{

    ""activityData"": {
        ""startScreen"": ""intro"",

        ""instructionScreens"": ["+
//            intro screen
         @"{
                ""screenId"": ""intro"",
                ""nextScreen"": ""multipleChoice"",
                ""screenType"": ""instructionSet"",
                ""background"": ""background"",
                ""instructionSet"": {
                    ""graphics"": {
                        ""teacher"": {
                            ""name"": ""teacher"",
                            ""location"": {
                                ""x"": 500,
                                ""y"": 50
                            },
                            ""size"": {
                                ""x"": 170,
                                ""y"": 149
                            }
                        },
                        ""zoo"": {
                            ""name"": ""zoo"",
                            ""location"": {
                                ""x"": 50,
                                ""y"": 400
                            },
                            ""size"": {
                                ""x"": 150,
                                ""y"": 150
                            }
                        }
                    },

                    ""texts"": {
                        ""titleText"": {
                            ""name"": ""titleText"",
                            ""textValue"": ""LanguageConventions"",
                            ""fontSize"": 60,
                            ""location"": {
                                ""x"": 60,
                                ""y"": 200
                            }                                  
                        },
                        ""subTitleText"": {
                            ""name"": ""subTitleText"",
                            ""textValue"": ""Nouns"",
                            ""fontSize"": 50,
                            ""location"": {
                                ""x"": 325,
                                ""y"": 275
                            }
                        }
                    },                          
                                

                    ""audioInstructionBundles"": {
                        ""Intro"": {
                            ""audioItems"": [
                                {
                                    ""name"": ""intro"",
                                    ""audioType"": ""L2""
                                }
                            ]
                        }
                    },

                    ""instructionActions"":[
                        {
                            ""moveGraphic"": {
                                ""targetLocation"": {
                                    ""x"": 600,
                                        ""y"": 400
                                },
                                ""easeType"": ""EaseOutExpo"",
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""zoo"",
                                ""milliseconds"": 500,
                                ""wait"":true
                            }
                        },
                        {
                            ""resizeGraphic"": {
                                ""easeType"": ""spring"",
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""zoo"",
                                ""milliseconds"": 1000,
                                ""scaleDimensions"": {
                                    ""x"": 20,
                                    ""y"": 100
                                },
                                ""wait"": true
                            }
                        },
                        {
                            ""playAudio"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""Intro"",
                                ""wait"": true
                            }
                        }
                    ]

                }
            }," +
//            multiple choice questions - type 1
            @"{
                ""screenId"": ""multipleChoice"",
                ""nextScreen"": ""dragAndDrop"",
                ""screenType"": ""multipleChoice"",

                ""instructionSet"": {
                    ""graphics"": {
                        ""teacher"": {
                            ""name"": ""teacher"",
                            ""location"": { ""x"": 14,""y"": 13}
                        },
                        ""police"": {
                            ""name"": ""police"",
                            ""location"": {
                                ""x"": 289.5,
                                ""y"": 24
                            }
                        },
                        ""zoo"": {
                            ""name"": ""zoo"",
                            ""location"": {
                                ""x"": 469.2,
                                ""y"": 45
                            }
                        },
                        ""playground"": {
                            ""name"": ""playground"",
                            ""location"": {
                                ""x"": 611,
                                ""y"": 250
                            }
                        },
                        ""dog"": {
                            ""name"": ""dog"",
                            ""location"": {
                                ""x"": 235.7,
                                ""y"": 219.5
                            }
                        },
                        ""bike"": {
                            ""name"": ""bike"",
                            ""location"": {
                                ""x"": -28,
                                ""y"": 229
                            }
                        }
                    },
                    ""instructionActions"":[
                        {
                            ""disableUserInput"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""highlightOption"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""IdNum"":0,
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""playOptionAudio"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""IdNum"":0,
                                ""targetID"": ""no"",
                                ""wait"": true
                            }
                        },
                        {
                            ""unhighlightOption"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""no"",
                                ""IdNum"":0
                            }
                        },
                        {
                            ""highlightOption"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""IdNum"": 1,
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""playOptionAudio"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""IdNum"": 1,
                                ""wait"": true,
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""unhighlightOption"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""no"",
                                ""IdNum"":1
                            }
                        },
                        {
                            ""highlightOption"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""IdNum"": 2,
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""playOptionAudio"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""IdNum"": 2,
                                ""wait"": true,
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""unhighlightOption"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""no"",
                                ""IdNum"":2
                            }
                        },
                        {
                            ""enableUserInput"": {
                                ""instructionSetSegment"": ""InstructionStart"",
                                ""targetID"": ""no""
                            }
                        },

                        {
                            ""disableUserInput"": {
                                ""instructionSetSegment"": ""SecondIncorrectAnswer"",
                                ""targetID"": ""no""
                            }
                        },
                        {
                            ""highlightOption"": {
                                ""instructionSetSegment"": ""SecondIncorrectAnswer"",
                                ""targetID"": ""correct""
                            }
                        },
                        {
                            ""playOptionAudio"": {
                                ""instructionSetSegment"": ""SecondIncorrectAnswer"",
                                ""wait"": true,
                                ""targetID"": ""correct""
                            }
                        },
                        {
                            ""enableUserInput"": {
                                ""instructionSetSegment"": ""SecondIncorrectAnswer"",
                                ""targetID"": ""no""
                            }
                        }
                    ]
                },
                ""multipleChoiceComponentData"": {
                    ""multipleChoiceComponentOptionsData"": {
                        ""shuffleAnswers"": true,
                        ""useCheckMark"": true,
                        ""surroundWithBox"": true,
                        ""selectorButtonType"": 1,
                        ""grayAndDisableOptionsOnIncorrect"": true,
                        ""checkMarkLocation"":{""x"":480,""y"":90}
                    },
                    ""textFormatting"": {
                        ""question"": {
                            ""text"": {
                                ""FontFamily"": 9,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 20,
                                ""TextAlignment"": 0,
                                ""WordWrap"": true
                            },
                            ""additionalText"": {
                                ""FontFamily"": 8,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 10,
                                ""TextAlignment"": 0,
                                ""WordWrap"": true,
                                ""Width"": 500
                            }
                        },
                        ""answer"": {
                            ""text"": {
                                ""FontFamily"": 8,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 20,
                                ""TextAlignment"": 0,
                                ""Width"": 400,
                                ""WordWrap"": true
                            },
                            ""additionalText"": {
                                ""FontFamily"": 8,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 14,
                                ""TextAlignment"": 0,
                                ""WordWrap"": true,
                                ""Width"": 200
                            }
                        }
                    },
                    ""location"": {
                        ""x"": 148.9,
                        ""y"": 391.6
                    }
                }
            }," +
            @"{

                ""screenId"": ""dragAndDrop"",
                ""nextScreen"": ""multipleChoice2"",
                ""screenType"": ""dragAndDrop"",
                ""instructionSet"": {
                    ""texts"": {
                        ""dd_caption"": {
                            ""name"": ""dd_caption"",
                            ""textValue"": ""Nouns=namingwords"",
                            ""fontSize"": 50,
                            ""location"": {
                                ""x"": 125,
                                ""y"": 20
                            }
                        }
                    },
                    ""audioInstructionBundles"": {
                        ""firstIncorrect"": {
                            ""audioItems"": [
                            {
                                ""name"": ""incorrect1_dd"",
                                ""audioType"": ""L2""
                            }
                            ]
                        },
                        ""secondIncorrect"": {
                            ""audioItems"": [
                            {
                                ""name"": ""second_incorrect_dd"",
                                ""audioType"": ""L2""
                            }
                            ]
                        },
                        ""correct"": {
                            ""audioItems"": [
                            {
                                ""name"": ""correct_dd"",
                                ""audioType"": ""L2""
                            }
                            ]
                        }
                    },
                    ""instructionActions"":[
                    {
                        ""playAudio"": {
                            ""instructionSetSegment"": ""FirstIncorrectAnswer"",
                            ""targetID"": ""firstIncorrect"",
                            ""wait"": true
                        }
                    },
                    {
                        ""playAudio"": {
                            ""instructionSetSegment"": ""SecondIncorrectAnswer"",
                            ""targetID"": ""secondIncorrect"",
                            ""wait"": true
                        }
                    },
                    {
                        ""playAudio"": {
                            ""instructionSetSegment"": ""CorrectAnswer"",
                            ""targetID"": ""correct"",
                            ""wait"": true
                        }
                    }
                    ]
                },

                ""dragAndDropComponentData"": {
                    ""dragAndDropComponentOptionsData"": {
                        ""shuffleOptions"": true,
                        ""multipleOptionsPerTarget"": true,
                        ""playAudioOnClick"": true,
                        ""highlightTargetOnHover"": true,
                        ""layoutInRectangle"": true,
                        ""centerItemsInRectangle"": true,
                        ""grayAndDisableOptionsOnIncorrect"": false,
                        ""snapOptionOnTarget"": false,
                        ""optionsRect"": { ""x"": 0,""y"": 400, ""width"":800,""height"":100},
                        ""targetsRect"": {""x"":0,""y"":100,""width"":800,""height"":300},
                        ""checkMarkLocation"":{""x"":600,""y"":400}
                    },

                    ""textFormattingData"": {
                            ""FontFamily"": 9,
                            ""Color"": {
                                ""r"": 0,
                                ""g"": 0,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""HighlightColor"": {
                                ""r"": 255,
                                ""g"": 165,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""FontSize"": 30,
                            ""TextAlignment"": 0
                        },

                    ""additionalTextFormattingData"": {
                            ""FontFamily"": 9,
                            ""Color"": {
                                ""r"": 0,
                                ""g"": 0,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""HighlightColor"": {
                                ""r"": 255,
                                ""g"": 165,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""FontSize"": 30,
                            ""TextAlignment"": 0
                        },

                    ""targetOptions"": {
                        ""layoutVertically"": true,
                        ""SpriteType"": ""graphic"",
                        ""SpriteName"": ""dd_target""
                    },

                    ""optionOptions"": {
                        ""SpriteType"": ""graphic"",
                        ""AudioType"": ""L2""
                    },

                    ""location"":{""x"":0,""y"":0}
                }
            }," +
            @"{
                ""screenId"": ""multipleChoice2"",
                ""nextScreen"": ""sentenceBuilder"",
                ""screenType"": ""multipleChoice"",

                ""instructionSet"": {
                    ""texts"":{
                        ""nouns_caption"":{
                            ""name"":""nouns_caption"",
                            ""textValue"": ""Nouns=namingwords"",
                            ""fontSize"":40,
                            ""location"":{
                                ""x"":0,
                                ""y"":20
                            },
                            ""size"":{
                                ""x"":800,
                                ""y"":40
                            },
                            ""textAlignment"": ""center""
                        },
                        ""people"":{
                            ""name"":""people"",
                            ""textValue"": ""People"",
                            ""fontSize"":40,
                            ""location"":{
                                ""x"":75,
                                ""y"":100
                            }
                        },
                        ""places"":{
                            ""name"":""places"",
                            ""textValue"": ""Places"",
                            ""fontSize"":40,
                            ""location"":{
                                ""x"":325,
                                ""y"":100
                            }
                        },
                        ""things"":{
                            ""name"":""things"",
                            ""textValue"": ""Things"",
                            ""fontSize"":40,
                            ""location"":{
                                ""x"":575,
                                ""y"":100
                            }
                        }
                    },
                    ""instructionActions"":[
                    ]
                },
                ""multipleChoiceComponentData"": {
                    ""multipleChoiceComponentOptionsData"": {
                        ""useCheckMark"": false,
                        ""surroundWithBox"": false,
                        ""shuffleAnswers"": false,
                        ""layoutInRectangle"": true,
                        ""centerItemsInRectangle"": true,
                        ""grayAndDisableOptionsOnIncorrect"": true,
                        ""maxItemColumns"": 3,
                        ""selectorButtonType"": 0
                    },
                    ""textFormatting"": {
                        ""question"": {
                            ""text"": {
                                ""FontFamily"": 9,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 200,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 20,
                                ""TextAlignment"": 0
                            },
                            ""additionalText"": {
                                ""FontFamily"": 8,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 10,
                                ""TextAlignment"": 0,
                                ""WordWrap"": true,
                                ""Width"": 500
                            }
                        },
                        ""answer"": {
                            ""text"": {
                                ""FontFamily"": 8,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 20,
                                ""TextAlignment"": 0
                            },
                            ""additionalText"": {
                                ""FontFamily"": 8,
                                ""Color"": {
                                    ""r"": 0,
                                    ""g"": 0,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""HighlightColor"": {
                                    ""r"": 255,
                                    ""g"": 165,
                                    ""b"": 0,
                                    ""a"": 255
                                },
                                ""FontSize"": 14,
                                ""TextAlignment"": 0
                            }
                        }
                    },
                    ""location"": {
                        ""x"": 0,
                        ""y"": 150
                    },
                    ""size"": {
                        ""x"": 800,
                        ""y"": 300
                    }
                }
            }," +
            @"{
                ""screenId"": ""sentenceBuilder"",
                ""screenType"": ""sentenceBuilder"",
                ""letsGo"": true,
                ""instructionSet"": {
                    ""texts"":{
                        ""MakeYourOwnSentence"":{
                            ""textValue"": ""MakeYourOwnSentence"",
                            ""name"": ""sentenceCaption"",
                            ""fontSize"": 30,
                            ""size"":{
                                ""x"":800,
                                ""y"": 20
                            },
                            ""location"": {
                                ""x"":0,
                                ""y"":20
                            },
                            ""textAlignment"": ""center""
                        },
                        """":{
                            ""textValue"": """",
                            ""name"": ""nounType"",
                            ""fontSize"": 20,
                            ""size"":{
                                ""x"": 800,
                                ""y"": 20
                            },
                            ""location"": {
                                ""x"": 0,
                                ""y"": 50
                            },
                            ""color"":{
                                ""r"":0,
                                ""g"":0,
                                ""b"":100,
                                ""a"":255
                            },
                            ""textAlignment"": ""center""
                        }

                    },
                    ""audioInstructionBundles"": {
                        ""Correct"": {
                            ""audioBundleID"": ""Correct"",
                            ""audioItems"": [
                            {
                                ""name"": ""correct_dd"",
                                ""audioType"": ""L2""
                            }
                            ]
                        },
                        ""Incorrect"": {
                            ""audioBundleID"": ""Incorrect"",
                            ""audioItems"": [
                            {
                                ""name"": ""incorrect1_dd"",
                                ""audioType"": ""L2""
                            }
                            ]
                        }
                    },
                    ""instructionActions"":[
                        {
                            ""readSentenceSoFar"": {
                                ""targetID"": ""no"",
                                ""instructionSetSegment"": ""CorrectAnswer"",
                                ""wait"": true
                            }
                        },

                        {
                            ""playAudio"": {
                                ""instructionSetSegment"": ""FirstIncorrectAnswer"",
                                ""targetID"": ""Incorrect"",
                                ""wait"": true
                            }
                        },
                        {
                            ""changeText"": {
                                ""targetID"": ""nounType"",
                                ""instructionSetSegment"": ""SentenceSegmentStarted"",
                                ""newTextValues"": [""person"",""place"",""thing""]
                            }
                        },
                        {
                            ""changeText"": {
                                ""targetID"": ""nounType"",
                                ""instructionSetSegment"": ""InstructionEnd"",
                                ""newTextValues"": [""""]
                            }
                        },
                        {
                            ""playAudio"": {
                                ""instructionSetSegment"": ""InstructionEnd"",
                                ""targetID"": ""Correct"",
                                ""wait"": true
                            }
                        },
                        {
                            ""readSentenceSoFar"": {
                                ""targetID"": ""no"",
                                ""instructionSetSegment"": ""InstructionEnd"",
                                ""wait"": true
                            }
                        }
                    ]
                },
                ""sentenceBuilderComponentData"":{
                    ""textFormattingData"": {
                            ""FontFamily"": 9,
                            ""Color"": {
                                ""r"": 0,
                                ""g"": 0,
                                ""b"": 100,
                                ""a"": 255
                            },
                            ""HighlightColor"": {
                                ""r"": 255,
                                ""g"": 165,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""FontSize"": 20,
                            ""TextAlignment"": 0
                        },

                    ""additionalTextFormattingData"": {
                            ""FontFamily"": 9,
                            ""Color"": {
                                ""r"": 0,
                                ""g"": 0,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""HighlightColor"": {
                                ""r"": 255,
                                ""g"": 165,
                                ""b"": 0,
                                ""a"": 255
                            },
                            ""FontSize"": 30,
                            ""TextAlignment"": 0
                        },
                    
                    ""location"":{
                        ""x"":30,
                        ""y"":100
                    },
                    ""size"":{
                        ""x"":740,
                        ""y"":500
                    },

                    ""sentenceBuilderComponentOptionsData"": {
                        ""shouldShuffle"": true,
                        ""allowDragAndDrop"":true,
                        ""shouldGrade"": false,
                        ""useCheckMark"": true,
                        ""checkMarkLocation"":{""x"":600,""y"":400}
                    }
                }

            }
        ]
    }
}";
                }
            }

            /// <summary>
            /// Content per screen, grouped under the key "1". Each entry's ScreenId picks the
            /// screen it feeds. The array an entry sits in (MultipleChoiceData, DragAndDropData or
            /// SentenceBuilderData) matches that screen's screenType. The first multiple-choice
            /// entry has three answers, which matches the IdNum values 0, 1 and 2 read aloud at the
            /// start of the multipleChoice screen. The second has six answers, four of them flagged
            /// IsCorrect, and an empty Question object. Answers that are not correct leave
            /// IsCorrect out entirely rather than setting it to false. In DragAndDropData every
            /// option's TargetID names one of the three Targets IDs. Each target gets exactly two
            /// options: things gets apple and star, places gets jungle and circus, people gets boy
            /// and king. That layout needs multipleOptionsPerTarget, which the dragAndDrop screen
            /// sets to true.
            /// </summary>
            public static string DatasetData
            {
                // Same as the other getters: a constant literal with nothing computed or stored.
                get
                {
                    // Read in order, the BeforeBlank and AfterBlank texts around the chosen
                    // options spell out the sentence. For sentenceBuilder2, "My " + "dog" + "" + "
                    // is " + "happy" + "." gives "My dog is happy.". An option's TargetID names
                    // the blank it belongs to. An empty TargetID ties the option to no blank, as
                    // with "cheese". In the sentenceBuilder entry every option has an empty
                    // TargetID, and that screen sets shouldGrade to false. An OptionGroup's
                    // BlankIds name blanks of its own segment. BranchingData maps a chosen option
                    // to the group that fills a blank in a later segment. In sentenceBuilder3,
                    // picking "has" gives blank3 the group blank3Options (cute, pink, old), and
                    // picking "is" gives it blank3OptionsAlt (sprinkles, candles). Both BlankId
                    // and NewOptionGroupId point into seg2, so renaming blank3 or either group
                    // means updating the BranchingData too. The three segments person, place and
                    // thing line up one-to-one with the three newTextValues of the sentenceBuilder
                    // changeText action.
                    return @"{
  ""1"": {
    ""MultipleChoiceData"": [
        {
            ""Question"": {
                ""Text"": ""What are nouns?"",
                ""AudioName"": ""WhatIsAnAirplane""
            },
            ""Answers"": [
                {
                    ""IsCorrect"": true,
                    ""ID"": ""correct"",
                    ""Text"": ""Nouns are people, places, and things."",
                    ""AudioName"": ""mc_option2""
                },
                {
                    ""Text"": ""Nouns are bright colors that you use."",
                    ""AudioName"": ""mc_option1""
                },
                {
                    ""Text"": ""Nouns are things that you do."",
                    ""AudioName"": ""mc_option3""
                }
            ],
            ""ScreenId"": ""multipleChoice"",
            ""Skill"": ""nouns""
        },
        {
            ""Question"":{},
            ""Answers"": [
            {
                ""ID"": ""maestra"",
                ""Text"": ""la maestra"",
                ""SpriteName"": ""teacher"",
                ""SpriteType"": ""Graphic"",
                ""SpriteSize"": {""x"":80.0,""y"":80.0}
            },
            {
                ""IsCorrect"": true,
                ""ID"": ""parque"",
                ""Text"": ""el parque"",
                ""SpriteName"": ""park"",
                ""SpriteType"": ""Graphic"",
                ""SpriteSize"": {""x"":80.0,""y"":80.0}
            },
            {
                ""ID"": ""bicicleta"",
                ""Text"": ""la bicicleta"",
                ""SpriteName"": ""bike"",
                ""SpriteType"": ""Graphic"",
                ""SpriteSize"": {""x"":80.0,""y"":80.0}
            },

            {
                ""IsCorrect"": true,
                ""ID"": ""policia"",
                ""Text"": ""el policía"",
                ""SpriteName"": ""police"",
                ""SpriteType"": ""Graphic"",
                ""SpriteSize"": {""x"":80.0,""y"":80.0}
            },
            {
                ""IsCorrect"": true,
                ""ID"": ""zoologico"",
                ""Text"": ""el zoológico"",
                ""SpriteName"": ""zoo"",
                ""SpriteType"": ""Graphic"",
                ""SpriteSize"": {""x"":80.0,""y"":80.0}
            },
            {
                ""IsCorrect"": true,
                ""ID"": ""perro"",
                ""Text"": ""el perro"",
                ""SpriteName"": ""dog"",
                ""SpriteType"": ""Graphic"",
                ""SpriteSize"": {""x"":80.0,""y"":80.0}
            }
            ],
            ""ScreenId"": ""multipleChoice2"",
            ""Skill"": ""nouns""
        }
    ],
    ""DragAndDropData"": [
        {
            ""Targets"": [
            {
                ""ID"": ""people"",
                ""Text"": ""People"",
                ""SpriteName"": ""dd_target"",
                ""SpriteType"": ""graphic""
            },
            {
                ""ID"": ""places"",
                ""Text"": ""Places"",
                ""SpriteName"": ""dd_target"",
                ""SpriteType"": ""graphic""
            },
            {
                ""ID"": ""things"",
                ""Text"": ""Things"",
                ""SpriteName"": ""dd_target"",
                ""SpriteType"": ""graphic""
            }
            ],
            ""Options"": [
            {
                ""TargetID"": ""things"",
                ""ID"": ""apple"",
                ""SpriteName"": ""apple"",
                ""SpriteType"": ""graphic""
            },
            {
                ""TargetID"": ""places"",
                ""ID"": ""jungle"",
                ""SpriteName"": ""jungle"",
                ""SpriteType"": ""graphic""
            },
            {
                ""TargetID"": ""people"",
                ""ID"": ""boy"",
                ""SpriteName"": ""boy"",
                ""SpriteType"": ""graphic""
            },
            {
                ""TargetID"": ""places"",
                ""ID"": ""circus"",
                ""SpriteName"": ""circus"",
                ""SpriteType"": ""graphic""
            },
            {
                ""TargetID"": ""things"",
                ""ID"": ""star"",
                ""SpriteName"": ""star"",
                ""SpriteType"": ""graphic""
            },
            {
                ""TargetID"": ""people"",
                ""ID"": ""king"",
                ""SpriteName"": ""king"",
                ""SpriteType"": ""graphic""
            }
            ],
            ""ScreenId"": ""dragAndDrop"",
            ""Skill"": """"
        }
    ],
    ""SentenceBuilderData"": [
        {
            ""SentenceBuilderSegments"": [
                {
                    ""SegmentId"": ""person"",
                    ""Blanks"": [
                        {
                            ""Id"": ""personBlank"",
                            ""BeforeBlank"": """",
                            ""AfterBlank"": "" went to play""
                        }
                    ],
                    ""OptionGroups"": [
                        {
                            ""Id"": ""personOptions"",
                            ""BlankIds"": [ ""personBlank"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""princesa"",
                                    ""Text"": ""La princesa"",
                                    ""SpriteName"": ""princess"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""corredor"",
                                    ""Text"": ""El corredor"",
                                    ""SpriteName"": ""runner"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""ballerina"",
                                    ""Text"": ""La ballerina"",
                                    ""SpriteName"": ""ballerina"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""bombero"",
                                    ""Text"": ""El bombero"",
                                    ""SpriteName"": ""fireman"",
                                    ""SpriteType"": ""graphic""
                                }
                            ]
                        }
                    ],
                    ""BranchingData"": []
                },
                {
                    ""SegmentId"": ""place"",
                    ""Blanks"": [
                        {
                            ""Id"": ""placeBlank"",
                            ""BeforeBlank"": "" in "",
                            ""AfterBlank"": "" ""
                        }
                    ],
                    ""OptionGroups"": [
                        {
                            ""Id"": ""placeOptions"",
                            ""BlankIds"": [ ""placeBlank"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""escuela"",
                                    ""Text"": ""la escuela"",
                                    ""SpriteName"": ""school"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""parque"",
                                    ""Text"": ""el parque"",
                                    ""SpriteName"": ""park"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""tienda"",
                                    ""Text"": ""la tienda"",
                                    ""SpriteName"": ""store"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""oceano"",
                                    ""Text"": ""el oceano"",
                                    ""SpriteName"": ""ocean"",
                                    ""SpriteType"": ""graphic""
                                }
                            ]
                        }
                    ],
                    ""BranchingData"": []
                },
                {
                    ""SegmentId"": ""thing"",
                    ""Blanks"": [
                        {
                            ""Id"": ""thingBlank"",
                            ""BeforeBlank"": "" with "",
                            ""AfterBlank"": "".""
                        }
                    ],
                    ""OptionGroups"": [
                        {
                            ""Id"": ""thingOptions"",
                            ""BlankIds"": [ ""thingBlank"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""cometa"",
                                    ""Text"": ""la cometa"",
                                    ""SpriteName"": ""kite"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""dinosaurio"",
                                    ""Text"": ""el dinosaurio"",
                                    ""SpriteName"": ""dinosaur"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""tren"",
                                    ""Text"": ""el tren"",
                                    ""SpriteName"": ""train"",
                                    ""SpriteType"": ""graphic""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""mono"",
                                    ""Text"": ""el mono"",
                                    ""SpriteName"": ""monkey"",
                                    ""SpriteType"": ""graphic""
                                }
                            ]
                        }
                    ],
                    ""BranchingData"": []
                }
            ],
            ""ScreenId"": ""sentenceBuilder"",
            ""Skill"": """"
        },
        {
            ""SentenceBuilderSegments"": [
                {
                    ""SegmentId"": ""seg1"",
                    ""Blanks"": [
                        {
                            ""Id"": ""blank1"",
                            ""BeforeBlank"": ""My "",
                            ""AfterBlank"": """"
                        },
                        {
                            ""Id"": ""blank2"",
                            ""BeforeBlank"": "" is "",
                            ""AfterBlank"": "".""
                        }
                    ],
                    ""OptionGroups"": [
                        {
                            ""Id"": ""seg1Options"",
                            ""BlankIds"": [ ""blank1"", ""blank2"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": ""blank1"",
                                    ""ID"": ""dog"",
                                    ""Text"": ""dog""
                                },
                                {
                                    ""TargetID"": ""blank2"",
                                    ""ID"": ""happy"",
                                    ""Text"": ""happy""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""cheese"",
                                    ""Text"": ""cheese""
                                }
                            ]
                        }
                    ],
                    ""BranchingData"": []
                }
            ],
            ""ScreenId"": ""sentenceBuilder2"",
            ""Skill"": """"
        },
        {
            ""SentenceBuilderSegments"": [
                {
                    ""SegmentId"": ""seg1"",
                    ""Blanks"": [
                        {
                            ""Id"": ""blank1"",
                            ""BeforeBlank"": ""The cake is "",
                            ""AfterBlank"": """"
                        },
                        {
                            ""Id"": ""blank2"",
                            ""BeforeBlank"": "" and "",
                            ""AfterBlank"": """"
                        }
                    ],
                    ""OptionGroups"": [
                        {
                            ""Id"": ""blank1Options"",
                            ""BlankIds"": [ ""blank1"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": ""blank1"",
                                    ""ID"": ""good"",
                                    ""Text"": ""good""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""if"",
                                    ""Text"": ""if""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""sled"",
                                    ""Text"": ""sled""
                                }
                            ]
                        },
                        {
                            ""Id"": ""blank2Options"",
                            ""BlankIds"": [ ""blank2"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": ""blank2"",
                                    ""ID"": ""has"",
                                    ""Text"": ""has""
                                },
                                {
                                    ""TargetID"": ""blank2"",
                                    ""ID"": ""is"",
                                    ""Text"": ""is""
                                },
                                {
                                    ""TargetID"": """",
                                    ""ID"": ""taco"",
                                    ""Text"": ""taco""
                                }
                            ]
                        }
                    ],
                    ""BranchingData"": [
                        {
                            ""SelectedOptionId"": ""has"",
                            ""BlankId"": ""blank3"",
                            ""NewOptionGroupId"": ""blank3Options""
                        },
                        {
                            ""SelectedOptionId"": ""is"",
                            ""BlankId"": ""blank3"",
                            ""NewOptionGroupId"": ""blank3OptionsAlt""
                        }
                    ]
                },
                {
                    ""SegmentId"": ""seg2"",
                    ""Blanks"": [
                        {
                            ""Id"": ""blank3"",
                            ""BeforeBlank"": "" "",
                            ""AfterBlank"": "".""
                        }
                    ],
                    ""OptionGroups"": [
                        {
                            ""Id"": ""blank3Options"",
                            ""BlankIds"": [ ""blank3"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": ""blank3"",
                                    ""ID"": ""cute"",
                                    ""Text"": ""cute""
                                },
                                {
                                    ""TargetID"": ""blank3"",
                                    ""ID"": ""pink"",
                                    ""Text"": ""pink""
                                },
                                {
                                    ""TargetID"": ""blank3"",
                                    ""ID"": ""old"",
                                    ""Text"": ""old""
                                }
                            ]
                        },
                        {
                            ""Id"": ""blank3OptionsAlt"",
                            ""BlankIds"": [ ""blank3"" ],
                            ""Options"": [
                                {
                                    ""TargetID"": ""blank3"",
                                    ""ID"": ""sprinkles"",
                                    ""Text"": ""sprinkles""
                                },
                                {
                                    ""TargetID"": ""blank3"",
                                    ""ID"": ""candles"",
                                    ""Text"": ""candles""
                                }
                            ]
                        }
                    ],
                    ""BranchingData"": []
                }
            ],
            ""ScreenId"": ""sentenceBuilder3"",
            ""Skill"": """"
        }
    ],
    ""InstructionSetTextValues"": [
        {
            ""TextName"": ""A Good Passage"",
            ""TextValue"": ""passage1"",
            ""ScreenId"": ""multipleChoice1""
        },
        {
            ""TextName"": ""weird"",
            ""TextValue"": ""boo"",
            ""ScreenId"": ""multipleChoice1""
        }
    ]
  }
}";
                }
            }
        }

        /// <summary>
        /// Hidden-objects configuration, held as a single literal with the same doubled-quote rule
        /// as above. Points and rects are comma-separated strings such as "x,y" instead of JSON
        /// objects, so JSON syntax cannot catch a typo inside them. There are 9 hidden slots, 5
        /// found slots and 10 review slots. The found slots sit at x 720, inside itemTray, which
        /// spans x 706 to 800 (706 + 94), and run from y 21 to y 454. The review slots form five
        /// columns (x 128, 237, 346, 451, 564) by two rows (y 0, 86) inside itemTray_h, which spans
        /// x 128 to 672 (128 + 544) and is 188 tall.
        /// </summary>
        private static partial class HiddenObjectsData
        {
            /// <summary>
            /// instructionSets are keyed by "when": SplashScreen, PreActivity and PostActivity.
            /// PostActivity places itemTray_h at y -200. With a height of 188 its bottom edge is at
            /// -12, fully above the stage, and moveGraphic then brings it to y 0 over 1000 ms.
            /// itemTray_h has zIndex 46, one above bg_jungle at 45.
            /// </summary>
            public static string ActivityData {
                // Returns the same constant text on every read.
                get {
                    // hintInterval 10000, forceCorrectTime 20000 and timeLimit 30000 rise in that
                    // order. Read as milliseconds, like fadeTime 500 and hintTime 1000, they are
                    // 10 s, 20 s and 30 s. detectorArea "125,75,50,50" and maskArea
                    // "25,25,250,150", read as x, y, width, height, share the centre (150, 100):
                    // 125 + 50/2 = 150 and 75 + 50/2 = 100, and 25 + 250/2 = 150 and 25 + 150/2 =
                    // 100. locationOffset "-150,-100" is that centre negated, so resizing either
                    // area means rechecking all three. hintOpacity "0.9" and glow ".03" are quoted
                    // strings, unlike numeric fields such as objectFontSize 36. Every entry in
                    // activityAudioInstructionBundles uses playMethod "Sequence".
                    return @"{
    ""activityData"": {
        ""hiddenObjectsComponent"": {
            ""hiddenObjectScreen"": {
                ""topScreen"": ""bg_jungle"",
                ""btmScreen"": ""bg_jungleLight"",
                ""hiddenObjectLocations"": [""70,37"", ""280,123"",
                                            ""518,33"", ""48,247"",
                                            ""223,263"", ""415,308"",
                                            ""227,426"", ""611,180"",
                                            ""634,353""],
                ""foundObjectLocations"": [""720,21"", ""720,133"", ""720,240"",
                                           ""720,345"", ""720,454""],
                ""reviewObjectLocations"": [""128,0"", ""237,0"", ""346,0"",
                                            ""451,0"", ""564,0"", ""128,86"",
                                            ""237,86"", ""346,86"", ""451,86"",
                                            ""564,86""],
                ""randomizeLocations"": true,
                ""objectFontSize"": 36,
                ""objectTextColor"": ""255,0,0"",
                ""oneDotPerScreen"": true
            },
            ""hintButton"": {
                ""hintInterval"": 10000,
                ""location"": ""25,490"",
                ""timeLimit"": 30000,
                ""forceCorrectTime"": 20000,
                ""hintType"": ""Sprite"",
                ""hintSprite"": ""sparkles"",
                ""hintOpacity"": ""0.9"",
                ""fadeTime"": 500,
                ""hintTime"": 1000
            },
            ""hiddenObjectDetector"": {
                ""mediaName"": ""glasses"",
                ""detectorArea"": ""125,75,50,50"",
                ""maskArea"": ""25,25,250,150"",
                ""locationOffset"": ""-150,-100"",
                ""showDebugRect"": false
            }
       },
        ""progressDotOptions"": {
            ""progressType"": ""Dots"",
            ""centerProgressComponent"": true,
            ""centerAt"": 550,
            ""questionCountForIncorrect"": 2,
            ""dotSpacing"": 5
        },
        ""instructionSets"": [
        {
            ""when"": ""SplashScreen"",
            ""graphics"": {
            ""titleScreen"": {
                ""name"": ""titleScreen"",
                ""location"": {
                    ""x"": 0,
                    ""y"": 0
                },
                ""size"": {
                    ""x"": 800,
                    ""y"": 600
                }
            }
        },
        ""audioInstructionBundles"": {
            ""Intro"": {
                ""audioItems"": [
                {
                    ""name"": ""GP_title"",
                    ""audioType"": ""L2""
                }
                ]
            }
        },
    ""instructionActions"":[
        {
            ""playAudio"": {
                ""targetID"": ""Intro"",
                ""wait"": true
            }
        }
        ]

    },
    {
        ""when"": ""PreActivity"",
        ""audioInstructionBundles"": {
            ""Instruct1"": {
                    ""audioItems"": [
                        {
                            ""name"": ""GP_moveGlass"",
                            ""audioType"": ""L2""
                        },
                        {
                            ""name"": ""wordType"",
                            ""audioType"": ""L2""
                        },
                        {
                            ""name"": ""GP_sparkles"",
                            ""audioType"": ""L2""
                        }
                    ]
            }
        },
        ""graphics"": {
        ""itemTray"": {
            ""name"": ""itemTray"",
            ""location"": {
                ""x"": 706,
                ""y"": 0
            },
            ""size"": {
                ""x"": 94,
                ""y"": 600
            },
            ""zIndex"": 45
        }
    },
    ""instructionActions"":[
    {
        ""playAudio"": {
            ""targetID"": ""Instruct1"",
            ""highlight"": ""checkBtn"",
            ""glow"": "".03"",
            ""wait"": true
        }
    }
    ]
},
{
    ""when"": ""PostActivity"",
    ""graphics"": {
        ""bg_jungle"": {
            ""name"": ""bg_jungle"",
            ""location"": {
                ""x"": 0,
                ""y"": 0
            },
            ""size"": {
                ""x"": 800,
                ""y"": 600
            },
            ""zIndex"": 45
        },
        ""itemTray_h"": {
            ""name"": ""itemTray_h"",
            ""location"": {
                ""x"": 128,
                ""y"": -200
            },
            ""size"": {
                ""x"": 544,
                ""y"": 188
            },
            ""zIndex"": 46
        }
    },
    ""instructionActions"":[
        {
            ""moveGraphic"": {
                ""targetID"": ""itemTray_h"",
                ""targetLocation"": {
                    ""x"": 128,
                    ""y"": 0
                },
                ""milliseconds"": 1000,
                ""wait"": true
            }
        }
    ]
}
],
""activityAudioInstructionBundles"": {
    ""PreQuestionAudio"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""GP_moveGlass"",
                ""audioType"": ""L2""
            }
        ]

    },
    ""Correct"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""correctSfx"",
                ""audioType"": ""Sfx""
            }
        ]
    },
    ""Incorrect"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""incorrectSfx"",
                ""audioType"": ""Sfx""
            },
            {
                ""name"": ""GP_keepLooking"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""wordType"",
                ""audioType"": ""L2""
            }
        ]
    },
    ""IncorrectTimesUp"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""incorrectSfx"",
                ""audioType"": ""Sfx""
            },
            {
                ""name"": ""GP_clickThe"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""wordType"",
                ""audioType"": ""L2""
            }
        ]
    },
    ""ForceCorrect"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""GP_theseAre"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""wordType"",
                ""audioType"": ""L2""
            }
        ]
    },
    ""TimesUp"": {
       ""playMethod"": ""Sequence"",
       ""audioItems"": [
                {
                    ""name"": ""GP_needHelp"",
                    ""audioType"": ""L2""
                },
                {
                    ""name"": ""wordType"",
                    ""audioType"": ""L2""
                }
            ]
    },
    ""Outro"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""GP_allCorrect"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""wordType"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""GP_hidden"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""GP_remember"",
                ""audioType"": ""L2""
            },
            {
                ""name"": ""wordTypeChant"",
                ""audioType"": ""L2""
            }
        ]
    },
    ""LetsGo"": {
        ""playMethod"": ""Sequence"",
        ""audioItems"": [
            {
                ""name"": ""GP_letsGo"",
                ""audioType"": ""L2""
            }
        ]

    }
 }
 }
}";
                }
            }
        }
    }
}
