/*
 * Supplies a fixed JSON document as a string, describing one activity with two datasets of
 * numbered questions. Each question holds a list of items, and each item has an integer
 * QuestionItemType, a Text value and a Description that names the item's role. The string is built
 * from nothing but literals, so the property has no state and returns the same value on every
 * read. Because HiddenObjectsData is a private nested class of ComponentTester, only
 * ComponentTester's own code, including its other partial parts, can read it.
 */
using UnityEngine;

namespace SelvoVel.ComponentTester
{
    public partial class ComponentTester : Activity
    {
        private static partial class HiddenObjectsData
        {
            /// <summary>
            /// Data for the HiddenObjectsTemplate Activity, two datasets.
            /// </summary>
            public static string DatasetData
            {
                // The concatenation uses only string literals, so C# treats it as one constant
                // expression. Each read therefore yields identical text at no runtime building
                // cost. Changes to the data take effect only through edits to the literals here.
                // There is no backing field or caching to keep in step.
                get
                {
                    // Dataset 1 holds questions 1 to 15 and dataset 2 holds questions 1 to 7, and
                    // both restart their QuestionNumber at 1. Every question has an OptionType
                    // item set to "target" or "distractor", then either an OptionText or an
                    // OptionGraphic item, then an OptionAudio item, and each of these uses
                    // QuestionItemType 5. A Skill item of type 6 and a QuestionNum item of type 4
                    // come before those three items in just three questions. These are questions 1
                    // and 9 of dataset 1, with QuestionNum "1" and "2", and question 1 of dataset
                    // 2, with QuestionNum "1". Inside JSON arrays, each element except the last
                    // ends with a comma, so an appended question or item must add a comma to the
                    // one before it. For example, after question 15 of dataset 1 the text closes
                    // with "}" followed by "]", while question 14 ends with "},". Inner quotes are
                    // escaped as \" so the JSON keys and values stay within the C# literals. The
                    // text "avión" is a non-ASCII literal and reaches the string unchanged.
                    return
                    // ActivityName, ActivityAcronym, NarratorName, Datasets
                    "{" +
                    "\"ActivityName\":\"HiddenObjectsTemplate\"," +
                    "\"ActivityAcronym\":\"HOT\"," +
                    "\"NarratorName\":\"Nick\"," +
                    "\"DatasetInfos\":" +
                    "[" + // Datasets array start

                    // HiddenObjects Dataset #1 -------------------------------------
                    "{" +
                    "\"Dataset\":1," +
                    "\"QuestionInfos\":" +
                    "[" + // QuestionInfos start

                    // Question #1 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":1," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":6,\"Text\":\"noun_rec\",\"Description\":\"Skill\"}," +
                    "{\"QuestionItemType\":4,\"Text\":\"1\",\"Description\":\"QuestionNum\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"construir\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_build\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #1 ----------------------------------

                    // Question #2 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":2," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"comer\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_eat\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #2 ----------------------------------

                    // Question #3 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":3," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"dibujar\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_draw\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #3 ----------------------------------

                    // Question #4 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":4," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"icon_bee\",\"Description\":\"OptionGraphic\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_bee\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #4 ----------------------------------

                    // Question #5 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":5," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"hogar\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_home\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #5 ----------------------------------

                    // Question #6 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":6," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"tener\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_have\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #6 ----------------------------------

                    // Question #7 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":7," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"nota\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_note\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #7 ----------------------------------

                    // Question #8 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":8," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"icon_boot\",\"Description\":\"OptionGraphic\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_boot\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #8 ----------------------------------

                    // Question #9 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":9," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":6,\"Text\":\"noun_rec\",\"Description\":\"Skill\"}," +
                    "{\"QuestionItemType\":4,\"Text\":\"2\",\"Description\":\"QuestionNum\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"rojo\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_red\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #9 ----------------------------------

                    // Question #10 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":10," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"icon_house\",\"Description\":\"OptionGraphic\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_house\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #10 ----------------------------------

                    // Question #11 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":11," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"icon_nurse\",\"Description\":\"OptionGraphic\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_nurse\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #11 ----------------------------------

                    // Question #12 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":12," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"azul\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_blue\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #12 ----------------------------------

                    // Question #13 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":13," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"escuela\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_school\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #13 ----------------------------------

                    // Question #14 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":14," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"doctor\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_doctor\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #14 ----------------------------------

                    // Question #15 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":15," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"avión\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_plane\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}" + // Question #15 ----------------------------------

                    "]" + // QuestionInfos end

                    "}," + // HiddenObjects Dataset #1 -------------------------------------

                    // HiddenObjects Dataset #2 -------------------------------------
                    "{" +
                    "\"Dataset\":2," +
                    "\"QuestionInfos\":" +
                    "[" + // QuestionInfos start

                    // Question #1 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":1," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":6,\"Text\":\"noun_rec\",\"Description\":\"Skill\"}," +
                    "{\"QuestionItemType\":4,\"Text\":\"1\",\"Description\":\"QuestionNum\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"icon_house\",\"Description\":\"OptionGraphic\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_house\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #1 ----------------------------------

                    // Question #2 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":2," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"rojo\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_red\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #2 ----------------------------------

                    // Question #3 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":3," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"comer\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_eat\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #3 ----------------------------------

                    // Question #4 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":4," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"dibujar\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_draw\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #4 ----------------------------------

                    // Question #5 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":5," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"tener\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_have\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #5 ----------------------------------

                    // Question #6 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":6," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"target\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"construir\",\"Description\":\"OptionText\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_build\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}," + // Question #6 ----------------------------------

                    // Question #7 ----------------------------------
                    "{" +
                    "\"QuestionNumber\":7," +
                    "\"QuestionItems\":" +
                    "[" + // QuestionItems start
                    "{\"QuestionItemType\":5,\"Text\":\"distractor\",\"Description\":\"OptionType\"}," +

                    "{\"QuestionItemType\":5,\"Text\":\"icon_bee\",\"Description\":\"OptionGraphic\"}," +
                    "{\"QuestionItemType\":5,\"Text\":\"word_bee\",\"Description\":\"OptionAudio\"}" +

                    "]" + // QuestionItems end
                    "}" + // Question #7 ----------------------------------

                    "]" + // QuestionInfos end

                    "}" + // HiddenObjects Dataset #2 -------------------------------------

                    "]" + // Datasets end

                    "}"; // ActivityName, ActivityAcronym, NarratorName, Datasets
                }
            }
        }
    }
}
