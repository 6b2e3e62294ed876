/*
 * Builds the placeholder TestQuestion objects used for instructional screens in the pre-test and
 * placement test, such as Lexile feedback, videos, introductions, conclusions and reminders. Every
 * question here gets the id "-1" and a Layout holding the name of a ClientTestFormatType member,
 * which is how the screen type is carried. BlankQuestionOfType is the common base, and the factory
 * methods add a passage, options or media on top of it. The static fields are built once, when the
 * class is first used, and are then handed out as shared instances.
 */
using System.Collections.Generic;
using SelvoVel.PreAndPlacementTest;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    public static class InstructionalQuestions
    {
        /// <summary>
        /// Expects at least three entries: index 0 is the passage text, 1 is the question text and
        /// 2 is the target option. Any further entries become extra options that are not targets.
        /// With fewer than three entries, an index access throws.
        /// </summary>
        public static TestQuestion LexileFeedbackQuestion(string[] questionInformation)
        {
            const int feedbackQuestionOffset = 3;
            const int placementQuestOffset = 1;

            var question = BlankQuestionOfType(ClientTestFormatType.LexileFeedback);

            question.TestPassage = new TestPassage
            {
                Text = questionInformation[0]
            };

            question.Text = questionInformation[1];
            question.TestQuestionTestOptions = new List<TestQuestionTestOption>() 
            { 
                new TestQuestionTestOption() 
                {
                    Text = questionInformation[2], 
                    Target = true,
                    TestOptionId = "-1"
                } 
            };

            // Option ids come from (count * -1) + 1, so index 3 gives "-2" and index 4 gives "-3".
            // This continues the negative sequence after the target's "-1".
            for(var count = feedbackQuestionOffset; count < questionInformation.Length; count++)
            {
                var answer = questionInformation[count];
                question.TestQuestionTestOptions.Add(new TestQuestionTestOption
                {
                    Text = answer,
                    TestOptionId = ((count * -1) + placementQuestOffset).ToString()   //Generates -2, -3, -4... for the remaining options
                });
            }

            return question;
        }

        public static TestQuestion LexileVideoQuestion(string videoName)
        {
            var question = BlankQuestionOfType(ClientTestFormatType.LexileVideo);
            question.MediaItems = new List<TestMedia>{new TestMedia { MediaName = videoName, MediaType = "Clip"}};
            return question;
        }

        public static TestQuestion UnitTestVideoQuestion(string videoName)
        {
            var question = BlankQuestionOfType(ClientTestFormatType.UnitTestsVideoPlayer);
            question.MediaItems = new List<TestMedia> { new TestMedia { MediaName = videoName, MediaType = "Clip" } };
            return question;
        }

        /// <summary>
        /// Layout holds the enum member's name, for example "LexileVideo". The options list starts
        /// empty so that callers can Add to it without a null check.
        /// </summary>
        public static TestQuestion BlankQuestionOfType(ClientTestFormatType type)
        {
            return new TestQuestion
            {
                Layout = type.ToString(),
                TestQuestionId = "-1",
                TestQuestionTestOptions = new List<TestQuestionTestOption>()
            };
        }
        
        /// <summary>
        /// A fixed six-option question with ids "-1" to "-6", whose only target is "D".
        /// </summary>
        public static TestQuestion PlacementTestTutorialQuestion = new TestQuestion
        { 
            Layout = ClientTestFormatType.PlacementTestIntroduction.ToString(),
            TestQuestionId = "-1",
            TestQuestionTestOptions = new List<TestQuestionTestOption>
            {
                new TestQuestionTestOption { Text="C",Target = false, TestOptionId="-1" },
                new TestQuestionTestOption { Text="Z",Target = false, TestOptionId="-2" },
                new TestQuestionTestOption { Text="A",Target = false, TestOptionId="-3" },
                new TestQuestionTestOption { Text="Q",Target = false, TestOptionId="-4" },
                new TestQuestionTestOption { Text="U",Target = false, TestOptionId="-5" },
                new TestQuestionTestOption { Text="D",Target = true, TestOptionId="-6" }
            }

        };
        /// <summary>
        /// These fields are assigned once during type initialization, so every caller gets the same
        /// object and any change made to it is seen by all later users.
        /// </summary>
        public static TestQuestion PlacementTestWraparoundQuestion = BlankQuestionOfType(ClientTestFormatType.PlacementTestIslandWalk);
        

        public static TestQuestion PretestIntroductionQuestion =
            BlankQuestionOfType(ClientTestFormatType.PretestIntroduction);
        public static TestQuestion PretestConclusionQuestion = 
            BlankQuestionOfType(ClientTestFormatType.PretestConclusion);

        /// <summary>
        /// These options carry no Text, only ids; the fourth one, "opt4339", is the only target.
        /// </summary>
        public static TestQuestion SyllableCountIntroductionQuestion = new TestQuestion 
            { 
            Layout = ClientTestFormatType.SyllableCountIntroduction.ToString(),
            TestQuestionId = "-1",
            TestQuestionTestOptions = new List<TestQuestionTestOption>
            {
                new TestQuestionTestOption { Target = false,  TestOptionId="opt4336" },
                new TestQuestionTestOption { Target = false,  TestOptionId="opt4337" },
                new TestQuestionTestOption { Target = false,  TestOptionId="opt4338" },
                new TestQuestionTestOption { Target = true,  TestOptionId="opt4339" },
                new TestQuestionTestOption { Target = false,  TestOptionId="opt4340" },
            }
        }; 

        public static TestQuestion LexileReminderQuestion = BlankQuestionOfType(ClientTestFormatType.LexileReminder);
    }
}
