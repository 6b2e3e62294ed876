using UnityEngine;

using ValneRex.Attributes;

using SelvoVel;

namespace SelvoVel.ComponentTester
{
    /// <summary>
    /// # Example Structure (based on Sound Train prototype)
    /// # Splash screen ==================================================
    /// #### On Activity Load:
    /// When not to do it (maybe after pre-transition):
    /// 
    /// #### Variables:
    /// * Graphics
    ///   * splashScreen: Sound Train logo
    /// * Sounds
    ///   * Intro: Sound Train intro
    ///     * In this case, it's a generic intro that plays at every activity
    /// 
    /// #### Actions:
    /// * Play audio
    ///     * "Intro"
    /// * Transition into game
    /// 
    /// # First train run-through ========================================
    /// #### On Activity Load:
    /// * Load/reset variables (all)
    /// * Set instruction flow to activity-completed
    /// * When transition completed, activity load done
    /// * Instructions start as soon as activity load done
    /// 
    /// #### Variables:
    /// * Graphics:
    ///   * backgroundScreen: generalPurposeSoundTrainBackground
    ///   * trainEngine
    ///   * trainCart blue 1
    ///   * trainCart blue 2
    ///   * trainCart blue 3
    ///   * Example word text: "cat"
    ///   * Target 1 text: "come"
    ///   * Target 2 text: "can"
    ///   * Target 3 text: "can" (same as target 2)
    ///   * Target option 1 text: "did"
    ///   * Target option 2 text: "bag"
    /// * Sounds:
    ///   * train_whistle_1
    ///   * This is a: "This is for help SoundTrain to board" audio
    ///   * Say: "Say for audio with pauses before and after"
    ///   * With me: "With me for audio with pauses before and after"
    ///   * Now you say: "Interactive audio with no pauses"
    ///   * Listen for "c" at the beginning of: "Interactive version without an example (Used for input examples)
    ///   * Example word sound: "Cat"
    ///   * Target word 1: "come"
    ///   * Target word 2: "can"
    ///   * Target word 3: "can" (same as target word 2)
    ///   * Clickable distractor 1: "did"
    ///   * Clickable distractor 2: "bag"
    ///   * Beginning target letter: "c"
    ///   
    /// #### Actions:
    /// * Play train whistle
    /// * Bring in train with example graphic
    /// * Bring in train engine carts
    /// * Explain example
    /// * Train leaves
    /// * Train returns and returns empty
    /// * Place target1 in the cart
    /// * Explain target1
    /// * Explain to click cart to start
    /// * Train pulls into cart and clickable images appear
    /// * If right image clicked, ding
    /// * Else, explain again
    /// * Train leaves
    /// * Train returns
    /// * Place target2 in the cart
    /// * Explain target2
    /// * Explain to click cart to see more pictures
    /// * Train pulls into cart, and clickable images appear
    /// * If same image clicked, ding
    /// * Else, explain again
    /// * Train leaves
    /// * Train returns and returns empty
    /// * Place target3 in cart
    /// * Explain target3
    /// * Explain to click cart to see different pictures
    /// * Train pulls into cart, and clickable images appear
    /// * If same image as before clicked, ding
    /// * Else, explain again
    /// * Train leaves
    /// * Train returns and returns empty
    /// * Add text to train cart, hit clickable train as a button
    /// * Explain to click train to see pictures that don't start with target letter
    /// * Train pulls into cart, and clickable images appear
    /// * If foil image clicked, ding
    /// * Else, explain again
    /// * Train leaves
    /// * Train returns
    /// * Add text to cart, hit clickable train as a button
    /// * Explain to click train to see pictures that don't start with target letter
    /// * Train pulls into cart, and clickable images appear
    /// * If foil image clicked, ding
    /// * Else, explain again
    /// * Train leaves
    /// * Train returns empty
    /// * Explain to click target that begins with target letter
    /// * Train comes in
    /// * Begin game mechanic
    /// 
    /// # Game mechanic ==================================================
    /// #### On Activity Load:
    /// Unity Event/OnClick delegate specification:
    /// 
    /// #### On Activity End:
    /// Unity Destroy command:
    /// 
    /// #### Variables:
    /// * Graphics:
    ///   * backgroundScreen: generalPurposeSoundTrainBackground
    /// * Sounds:
    ///   * Audio Instruction: 2
    /// 
    /// #### Actions:
    /// * When activity loaded:
    ///     * Audio Instruction: 3
    /// </summary>
    public partial class ComponentTester : Activity
    {
        #region Activity data
        /// <summary>
        /// Nested types are private by default, so only ComponentTester code can reach this data.
        /// It is static and holds no fields, so nothing here needs creating or resetting between
        /// runs.
        /// </summary>
        static class SoundTrainData
        {
            /// <summary>
            /// The only member of this class. It hands the whole activity definition to the caller
            /// as a single string, with no parameters and no state. Because every piece is a string
            /// literal joined with plus signs, the language treats the whole expression as one
            /// constant. Each read therefore returns the same text and does no work at run time.
            /// Any ID, position, timing or threshold change for this activity is made by editing
            /// the literal, not by code.
            /// </summary>
            public static string ActivityData
            {
                // Returns the literal directly. Nothing is cached, parsed or checked here, so
                // malformed JSON only shows up wherever the string is read.
                get
                {
                    return
                /* Splash screen */
                @"{""activityData"":{" +
                    @"""instructionSets"":[{" +
                        @"""when"":""SplashScreen""," +
                        @"""graphics"":{" +
                            @"""SplashScreen"":{""name"":""SplashScreen"",""location"":{""x"":0,""y"":0},""size"":{""x"":800,""y"":600}}}," +
                        @"""audioInstructionBundles"":{" +
                            @"""Intro"":{" +
                                @"""audioItems"":[" +
                                    @"{""name"":""SplashScreen_audio"",""audioType"":""L2""}" + @"]}}," +
                        @"""instructionActions"":[" +
                            @"{""playAudio"":{""targetID"":""Intro"",""wait"":true}}]}," +

                /* First train run-through  */
                @"{""when"":""PreActivity""," +
                    @"""graphics"":{" +
                        @"""trainEngine"":{""name"":""trainEngine"",""location"":{""x"":-300,""y"":265},""size"":{""x"":296,""y"":149}}," +
                        @"""trainCartBlue"":{""name"":""trainCartBlue"",""location"":{""x"":-200,""y"":15},""size"":{""x"":171,""y"":134},""parent"":""trainEngine""}," +
                        @"""trainCartBlue2"":{""name"":""trainCartBlue2"",""location"":{""x"":-400,""y"":15},""size"":{""x"":171,""y"":134}}," +
                        @"""trainCartBlue3"":{""name"":""trainCartBlue3"",""location"":{""x"":-600,""y"":15},""size"":{""x"":171,""y"":134}}," +

                        @"""example"":{""name"":""example"",""location"":{""x"":850,""y"":30},""size"":{""x"":0,""y"":80}}," +
                        @"""distractor1"":{""name"":""distractor1"",""location"":{""x"":850,""y"":30},""size"":{""x"":0,""y"":80}}," +
                        @"""distractor2"":{""name"":""distractor2"",""location"":{""x"":850,""y"":30},""size"":{""x"":0,""y"":80}}," +
                        @"""target1"":{""name"":""target1"",""location"":{""x"":-150,""y"":30},""size"":{""x"":0,""y"":80}}," +
                        @"""target2"":{""name"":""target2"",""location"":{""x"":-350,""y"":30},""size"":{""x"":0,""y"":80}}," +
                        @"""target3"":{""name"":""target3"",""location"":{""x"":-550,""y"":30},""size"":{""x"":0,""y"":80}}," +

                        @"""trainkid"":{""name"":""trainkid"",""location"":{""x"":810,""y"":300},""size"":{""x"":400,""y"":300}}}," +

                    @"""audioInstructionBundles"":{" +
                        @"""trainWhistle"":{""audioItems"":[{""name"":""trainWhistle"",""audioType"":""L2""}]}," +

                        @"""InstructThisIsA_example"":{""audioBundleID"":""InstructThisIsA_example"",""audioItems"":[{""name"":""InstructThisIsA_example"",""audioType"":""L2""}]}," +

                        @"""sayTargetLetter"":{""audioItems"":[{""name"":""InstructSay"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructWithMe"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""Sfx""},{""name"":""TargetLetter"",""audioType"":""L2""}]}," +
                        @"""nowYouSayTargetLetter"":{""audioItems"":[{""name"":""InstructNowYouSay"",""audioType"":""L2""},{""name"":""you"",""audioType"":""L2""},{""name"":""InstructSay"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""sfx""}]}," +
                        @"""say"":{""audioItems"":[{""name"":""InstructSay"",""audioType"":""L2""}]}," +
                        @"""withMe"":{""audioItems"":[{""name"":""InstructWithMe"",""audioType"":""L2""}]}," +
                        @"""nowYouSay"":{""audioItems"":[{""name"":""InstructNowYouSay"",""audioType"":""L2""},{""name"":""you"",""audioType"":""L2""},{""name"":""InstructSay"",""audioType"":""L2""}]}," +

                        @"""nowListenForTargetAtBeginning"":{""audioItems"":[{""name"":""InstructNowYouSay"",""audioType"":""L2""},{""name"":""listen"",""audioType"":""L2""},{""name"":""for"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""beginning"",""audioType"":""L2""},{""name"":""of"",""audioType"":""L2""}]}," +
                        @"""exampleBeginsWith"":{""audioItems"":[{""name"":""example_audio"",""audioType"":""L2""},{""name"":""InstructBeginsWith"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""}]}," +
                        @"""beginsWith"":{""audioItems"":[{""name"":""InstructBeginsWith"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""}]}," +
                        @"""clickTheTrainToSeeMore"":{""audioItems"":[{""name"":""InstructClickTheTrainToSeeMorePictures"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructLike"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +
                        @"""clickTheTrainToSeePictures"":{""audioItems"":[{""name"":""InstructClickTheTrainToSeePictures"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructLike"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +
                        @"""clickThePictures"":{""audioItems"":[{""name"":""InstructClickThePictures"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructLike"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +
                        @"""clickTheTrainToSeeThatDont"":{""audioItems"":[{""name"":""InstructDontBeginWith"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructLike"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +
                        
                        @"""target1"":{""audioItems"":[{""name"":""target1_audio"",""audioType"":""L2""}]}," +
                        @"""target2"":{""audioItems"":[{""name"":""target2_audio"",""audioType"":""L2""}]}," +
                        @"""target3"":{""audioItems"":[{""name"":""target3_audio"",""audioType"":""L2""}]}," +
                        @"""example"":{""audioItems"":[{""name"":""example_audio"",""audioType"":""L2""}]}," +
                        @"""targetLetter"":{""audioItems"":[{""name"":""TargetLetter"",""audioType"":""L2""}]}," +
                        @"""distractor1"":{""audioItems"":[{""name"":""Distractor1_audio"",""audioType"":""L2""}]}," +
                        @"""distractor2"":{""audioItems"":[{""name"":""Distractor2_audio"",""audioType"":""L2""}]}," +

                        @"""pause"":{""audioItems"":[{""name"":""pause"",""audioType"":""Sfx""}]}," +
                        @"""clickThe"":{""audioItems"":[{""name"":""InstructClickThe"",""audioType"":""L2""}]}," +
                        @"""clickTheSound"":{""audioItems"":[{""name"":""InstructClickThePictures"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +

                        @"""helpTheTrain"":{""audioItems"":[{""name"":""InstructHelpTheTrain"",""audioType"":""L2""},{""name"":""InstructClickTheTrainToStart"",""audioType"":""L2""},{""name"":""InstructThenClickThePicturesThatBegin"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructLike"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +
                        @"""clickTheTrainToStart"":{""audioItems"":[{""name"":""InstructClickTheTrainToStart"",""audioType"":""L2""},{""name"":""InstructThenClickThePicturesThatBegin"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""InstructLike"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""}]}," +

                        @"""clickTarget1"":{""audioItems"":[{""name"":""InstructClickThe"",""audioType"":""L2""},{""name"":""target1_audio"",""audioType"":""L2""}]}," +
                        @"""clickTarget2"":{""audioItems"":[{""name"":""InstructClickThe"",""audioType"":""L2""},{""name"":""target2_audio"",""audioType"":""L2""}]}," +
                        @"""clickTarget3"":{""audioItems"":[{""name"":""InstructClickThe"",""audioType"":""L2""},{""name"":""target3_audio"",""audioType"":""L2""}]}," +
                        @"""clickDistractor1"":{""audioItems"":[{""name"":""InstructClickThe"",""audioType"":""L2""},{""name"":""Distractor1_audio"",""audioType"":""L2""}]}," +
                        @"""clickDistractor2"":{""audioItems"":[{""name"":""InstructClickThe"",""audioType"":""L2""},{""name"":""Distractor2_audio"",""audioType"":""L2""}]}" +
                    @"}," +

                    @"""instructionActions"":[" +
                        @"{""playAudio"":{""targetID"":""trainWhistle"",""wait"":false}}," +
                        
                        /* Bring in train with example graphic */
                        @"{""setParent"":{""targetID"":""example"",""targetLocation"":{""x"":-150,""y"":30},""parent"":""trainEngine""}}," + // Adds the graphics to the engine
                        @"{""moveGraphic"":{""targetID"":""trainEngine"",""targetLocation"":{""x"":450,""y"":265},""milliseconds"":1200,""wait"":false}}," +
                            
                        /* Explain example */
                        @"{""playAudio"":{""COMMENT"":""Startingtoexplaintheexample"",""targetID"":""InstructThisIsA_example"",""wait"":true,""highlight"":""example"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""example"",""wait"":true,""highlight"":""example"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""say"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""example"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""withMe"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""example"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""exampleBeginsWith"",""wait"":true}}," +

                        /* Help user hear target-letter sound before they see it */
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""sayTargetLetter"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +

                        /* Train will leave and come back to show target 1 */
                        @"{""playAudio"":{""targetID"":""clickTheTrainToSeeMore"",""wait"":false}}," +
                        @"{""setTimeOutAudio"":{""targetID"":""clickTheTrainToSeeMore""}}," +
                        @"{""enableButton"":{""targetID"":""trainEngine"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," +
                        
                        /* Move the train off the screen */
                        @"{""moveGraphic"":{""COMMENT"":""Movethetrainoffthescreen"",""targetID"":""trainEngine"",""targetLocation"":{""x"":1000,""y"":265},""milliseconds"":1500,""wait"":false}}," +
                        @"{""playAudio"":{""targetID"":""trainWhistle"",""wait"":true}}," +
                        @"{""moveGraphic"":{""COMMENT"":""Resetthetrainsposition,getreadyfortarget1"",""targetID"":""trainEngine"",""targetLocation"":{""x"":-300,""y"":265},""wait"":true}}," +

                        @"{""setParent"":{""targetID"":""example"",""targetLocation"":{""x"":-150,""y"":30}}}," + // Clears parent for example
                        @"{""setParent"":{""COMMENT"":""Addthecartstotheengine"",""targetID"":""trainCartBlue2"",""targetLocation"":{""x"":-400,""y"":15},""parent"":""trainEngine""}}," +
                        @"{""setParent"":{""targetID"":""trainCartBlue3"",""targetLocation"":{""x"":-600,""y"":15},""parent"":""trainEngine""}}," +
                        @"{""setParent"":{""targetID"":""target1"",""targetLocation"":{""x"":30,""y"":15},""parent"":""trainCartBlue""}}," + // Puts the target images inside the train cart
                        @"{""setParent"":{""targetID"":""target2"",""targetLocation"":{""x"":40,""y"":15},""parent"":""trainCartBlue2""}}," +
                        @"{""setParent"":{""targetID"":""target3"",""targetLocation"":{""x"":50,""y"":15},""parent"":""trainCartBlue3""}}," +

                        /* Starting with target 1 */
                        @"{""moveGraphic"":{""COMMENT"":""Startwithtarget1"",""targetID"":""trainEngine"",""targetLocation"":{""x"":450,""y"":265},""milliseconds"":1500,""wait"":true}}," +
                        /* Explain target 1 */
                        @"{""playAudio"":{""targetID"":""target1"",""wait"":true,""highlight"":""target1"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""beginsWith"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""say"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""target1"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""clickTarget1"",""wait"":true,""highlight"":""target1"",""glow"":"".03""}}," + // Explains the activity to the kid
                        @"{""setTimeOutAudio"":{""targetID"":""clickTarget1""}}," +
                        @"{""enableButton"":{""targetID"":""trainCartBlue"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train

                        /* Do Target 2 */
                        @"{""moveGraphic"":{""COMMENT"":""Playtarget2"",""targetID"":""trainEngine"",""targetLocation"":{""x"":675,""y"":265},""milliseconds"":700,""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""target2"",""wait"":true,""highlight"":""target2"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""beginsWith"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""say"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""target2"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""clickTarget2"",""wait"":true,""highlight"":""target2"",""glow"":"".03""}}," + // Explains the activity to the kid
                        @"{""setTimeOutAudio"":{""targetID"":""clickTarget2""}}," +
                        @"{""enableButton"":{""targetID"":""trainCartBlue2"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train

                        /* Do target 3 */
                        @"{""moveGraphic"":{""COMMENT"":""Playtarget3"",""targetID"":""trainEngine"",""targetLocation"":{""x"":900,""y"":265},""milliseconds"":700,""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""target3"",""wait"":true,""highlight"":""target3"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""beginsWith"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""say"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""target3"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""clickTarget3"",""wait"":true,""highlight"":""target3"",""glow"":"".03""}}," + // Explains the activity to the kid
                        @"{""setTimeOutAudio"":{""targetID"":""clickTarget3""}}," +
                        @"{""enableButton"":{""targetID"":""trainCartBlue3"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train

                        /* Move the train offscreen, hide the target images */
                        @"{""moveGraphic"":{""targetID"":""trainEngine"",""targetLocation"":{""x"":1400,""y"":265},""milliseconds"":1200,""wait"":true}}," +
                        @"{""setParent"":{""COMMENT"":""Cleartheparentsfortargetsbringinthedistractors"",""targetID"":""target1"",""targetLocation"":{""x"":-150,""y"":30}}}," +
                        @"{""setParent"":{""targetID"":""target2"",""targetLocation"":{""x"":-150,""y"":30}}}," +
                        @"{""setParent"":{""targetID"":""target3"",""targetLocation"":{""x"":-150,""y"":30}}}," +
                        @"{""setParent"":{""targetID"":""trainCartBlue3"",""targetLocation"":{""x"":-250,""y"":30}}}," +
                        @"{""moveGraphic"":{""COMMENT"":""Resetthetrainsposition,getreadyfordistractor1"",""targetID"":""trainEngine"",""targetLocation"":{""x"":-300,""y"":265},""wait"":true}}," +
                        
                        /* Set up train car to show distractor 1 */
                        @"{""setParent"":{""targetID"":""distractor1"",""targetLocation"":{""x"":30,""y"":15},""parent"":""trainCartBlue""}}," +
                        @"{""setParent"":{""targetID"":""distractor2"",""targetLocation"":{""x"":30,""y"":15},""parent"":""trainCartBlue2""}}," +
                        @"{""moveGraphic"":{""COMMENT"":""MovetheTrainintoposition,walkthroughdistractors"",""targetID"":""trainEngine"",""targetLocation"":{""x"":250,""y"":265},""wait"":true,""milliseconds"":1200}}," +
                        @"{""playAudio"":{""targetID"":""clickTheTrainToSeeThatDont"",""wait"":false}}," +
                        @"{""setTimeOutAudio"":{""targetID"":""clickTheTrainToSeeThatDont""}}," +
                        @"{""enableButton"":{""targetID"":""trainEngine"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train
                        
                        /* Show distractor 1 */
                        @"{""moveGraphic"":{""COMMENT"":""Movethetraintoshowthefirstdistractor"",""targetID"":""trainEngine"",""targetLocation"":{""x"":450,""y"":265},""milliseconds"":1000,""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""distractor1"",""wait"":true,""highlight"":""distractor1"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""clickDistractor1"",""wait"":false,""highlight"":""distractor1"",""glow"":"".03""}}," +
                        @"{""setTimeOutAudio"":{""targetID"":""clickDistractor1""}}," +
                        @"{""enableButton"":{""targetID"":""trainCartBlue"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train
                        
                        /* Show distractor 2 */
                        @"{""moveGraphic"":{""targetID"":""trainEngine"",""targetLocation"":{""x"":675,""y"":265},""milliseconds"":700,""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""distractor2"",""wait"":true,""highlight"":""distractor2"",""glow"":"".03""}}," +
                        @"{""playAudio"":{""targetID"":""pause"",""wait"":true}}," +
                        @"{""playAudio"":{""targetID"":""clickDistractor2"",""wait"":false,""highlight"":""distractor2"",""glow"":"".03""}}," +
                        @"{""setTimeOutAudio"":{""targetID"":""clickDistractor2""}}," +
                        @"{""enableButton"":{""targetID"":""trainCartBlue2"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train
                        
                        /* Move the train off the screen for the final moment */
                        @"{""moveGraphic"":{""COMMENT"":""Movethetrainoffthescreen"",""targetID"":""trainEngine"",""targetLocation"":{""x"":1400,""y"":265},""milliseconds"":1200,""wait"":true}}," +
                        
                        /* Move the train to the start */
                        @"{""setParent"":{""targetID"":""distractor1"",""targetLocation"":{""x"":-200,""y"":15}}}," +
                        @"{""setParent"":{""targetID"":""distractor2"",""targetLocation"":{""x"":-200,""y"":15}}}," +
                        @"{""moveGraphic"":{""COMMENT"":""MovetheTraintotheleftofthescreen"",""targetID"":""trainEngine"",""targetLocation"":{""x"":-300,""y"":265},""wait"":true}}," +
                        @"{""moveGraphic"":{""COMMENT"":""MovetheTrainintoposition,readytostartthegamemechanic"",""targetID"":""trainEngine"",""targetLocation"":{""x"":250,""y"":265},""wait"":false,""milliseconds"":1000}}," +
                        
                        /* Finally, start the game mechanic  */
                        @"{""playAudio"":{""targetID"":""helpTheTrain"",""wait"":true}}," +
                        @"{""setParent"":{""targetID"":""trainCartBlue3"",""targetLocation"":{""x"":-600,""y"":15},""parent"":""trainEngine""}}," + // Adds the blue cart back to the engine
                        @"{""setTimeOutAudio"":{""targetID"":""clickTheTrainToStart""}}," +
                        @"{""enableButton"":{""targetID"":""trainEngine"",""enableFlash"":true,""flashAfter"":7000,""flashInterval"":500}}," + // Lets the kid click on the train
                        @"{""moveGraphic"":{""targetID"":""trainEngine"",""targetLocation"":{""x"":1400,""y"":265},""milliseconds"":2000,""wait"":false}}" +
                @"]}," +

                /* Post activity done */
                @"{""when"":""PostActivity""," +
                    @"""graphics"":{" +
                        @"""example"":{""name"":""example"",""location"":{""x"":50,""y"":200},""size"":{""x"":0,""y"":160}}," +
                        @"""target1"":{""name"":""target1"",""location"":{""x"":250,""y"":200},""size"":{""x"":0,""y"":160}}," +
                        @"""target2"":{""name"":""target2"",""location"":{""x"":450,""y"":200},""size"":{""x"":0,""y"":160}}," +
                        @"""target3"":{""name"":""target3"",""location"":{""x"":650,""y"":200},""size"":{""x"":0,""y"":160}}}," +
                    @"""audioInstructionBundles"":{" +
                        @"""GreatJob"":{""audioItems"":[{""name"":""InstructGreatJob"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""sfx""},{""name"":""InstructLikeIn"",""audioType"":""L2""},{""name"":""example_audio"",""audioType"":""L2""},{""name"":""target1_audio"",""audioType"":""L2""},{""name"":""target2_audio"",""audioType"":""L2""},{""name"":""InstructAnd"",""audioType"":""L2""},{""name"":""target3_audio"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""Sfx""},{""name"":""InstructSay"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""Sfx""}]}," +
                        @"""Remember"":{""audioItems"":[{""name"":""InstructRemember"",""audioType"":""L2""},{""name"":""InstructTheseWordsBeginWith"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""sfx""},{""name"":""InstructSay"",""audioType"":""L2""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""sfx""},{""name"":""example_audio"",""audioType"":""L2""},{""name"":""target1_audio"",""audioType"":""L2""},{""name"":""target2_audio"",""audioType"":""L2""},{""name"":""InstructAnd"",""audioType"":""L2""},{""name"":""target3_audio"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""sfx""},{""name"":""TargetLetter"",""audioType"":""L2""},{""name"":""pause"",""audioType"":""sfx""}]}" +
                    @"}," +

                    @"""instructionActions"":[" +

                        /* Determine what to say before moving on  */
                        @"{""meetsCriteria"":{""targetID"":""Percentage"",""testCondition"":""GreaterThanOrEqualTo"",""testValue"":70}}," +
                        @"{""playAudio"":{""targetID"":""GreatJob"",""wait"":true}}," +
                        @"{""meetsCriteria"":{""targetID"":""Percentage"",""testCondition"":""LessThan"",""testValue"":70}}," +
                        @"{""playAudio"":{""targetID"":""Remember"",""wait"":true}}" +
                    @"]}]," +
                @"""activityAudioInstructionBundles"":{" +
                    @"""Correct1"":{""audioBundleID"":""Correct1"",""playMethod"":""Sequence"",""audioItems"":[" +
                        @"{""name"":""target1_audio"",""audioType"":""L2""}" +
                    @"]}," +
                    @"""Correct2"":{""playMethod"":""Sequence"",""audioItems"":[" +
                        @"{""name"":""target2_audio"",""audioType"":""L2""}" +
                    @"]}," +
                    @"""Correct3"":{""playMethod"":""Sequence"",""audioItems"":[" +
                        @"{""name"":""target3_audio"",""audioType"":""L2""}" +
                    @"]}," +
                    @"""Incorrect"":{""playMethod"":""Sequence"",""audioItems"":[" +
                        @"{""name"":""InstructNo"",""audioType"":""Sfx""}" +
                    @"]}" +
                @"}," +

                @"""movingClickableObjectsComponent"":{" +
                    @"""distributionType"":{" +
                        @"""horizontalMovementDistribution"":{""startPosition"":{""x"":-200,""y"":280},""yOffset"":0,""endXPosition"":810}},"+
                    @"""movingClickableObject"":{" +
                        @"""hitBoxOffset"":{""x"":0,""y"":0},""hitBoxWidth"":171,""hitBoxHeight"":134,""hitBoxEnabled"":true,""backgroundGraphicName"":""trainCartBlue"",""backgroundGraphicOffset"":{""x"":0,""y"":0}," +
                        @"""animationName"":"""",""animationOffset"":{""x"":-58,""y"":-281},""animationVisible"":false," +
                        @"""isForegroundText"":false,""foregroundSpriteOffset"":{""x"":30,""y"":10}" +
                    @"}," +
                    @"""correctObjectClickedActions"":[{""actionName"":""disableHitBox""},{""actionName"":""highlightForegroundSprite""},{""actionName"":""playAudio"",""actionParameter"":1}]," +
                    @"""incorrectObjectClickedActions"":[{""actionName"":""disableHitBox""},{""actionName"":""grayBackgroundGraphic""},{""actionName"":""grayForegroundSprite""},{""actionName"":""playAudio"",""actionParameter"":2}]," +
                    @"""velocity"":100,""timeBetweenObjects"":800,""maxObjectsOnScreen"":10,""maxObjectsBetweenCorrects"":2,""maxActiveTime"":60000,""allTargetsAreCorrect"":true" +
                @"}," +
                @"""questionOptions"":{""numCorrectSwitch"":1,""maxQuestionIterations"":3,""randomizeQuestions"":true}," +
                @"""progressDotOptions"":{""progressType"":""Dots"",""centerProgressComponent"":true,""centerAt"":550,""questionCountForIncorrect"":3,""dotSpacing"":5}" +
            @"}}";
                }
            }
        }
        #endregion
    }
}
