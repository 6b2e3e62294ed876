/*
 * Runs state 15 of the activity as a sequence of steps chosen by StateManager.Interaction, which
 * ties on-screen text, narration, sound effects and animations together. Step 0 loads assets, and
 * later steps show and then remove an author's-purpose question with two answers, play animations
 * and a video, and dispose each item after its last use. Most steps hand the animation, audio or
 * delay they start to StateManager.WaitFor. The final step jumps to state 20.
 */
using System;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Static;
namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        #region State15


        /// <summary>
        /// The State attribute tags this method with the number 15, the same number as its region.
        /// </summary>
        [State(15)]
        public void State15()
        {
            // Cases 0 to 6 each run one step, and any other Interaction value calls
            // RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case 0:
                    // This method never re-enables user input, even before it leaves for state 20.
                    DisableUserInput(true);

                    // Assets loaded here are used later: _imiqAnim14 in step 1, the Bloop sound in
                    // step 3, and _imiqAnim15 in steps 3 and 5.
                    _imiqAnim14 = InitializeAudio("IMIQ_anim14", AudioType.VO, AudioRequirement.Mandatory);
                    _bloopbloopbloopbloop = InitializeAudio("Bloopbloopbloopbloop", AudioType.Sfx, AudioRequirement.Mandatory);
                    _imiqAnim15 = InitializeAnimation("IMIQ_anim15");
                    break;

                case 1:
                    _animTextBox.Visible = true;

                    _questionText.SetText("What is the author's purpose in writing this article?");
                    _questionText.Location = new Point(111 , 240 );
                    _questionText.Width = 600 ;
                    _questionText.Visible = true;

                    _answerText1.SetText("A. To point out that seahorses could become extinct.");
                    _answerText1.Location = new Point(164 , 334 );
                    _answerText1.Width = 460 ;
                    _answerText1.Visible = true;

                    _answerText2.SetText("B. To describe seahorses so that you will want to see one.");
                    _answerText2.Location = new Point(164 , 418 );
                    _answerText2.Width = 460 ;
                    _answerText2.Visible = true;


                    // The move and the resize both take 1000 ms and are started back to back.
                    StateManager.WaitFor(_authorsPurposeText.MoveTo(new Point(279 , 247 ), 1000, EaseType.None, 0));
                    StateManager.WaitFor(_authorsPurposeText.ResizeTo(238, 30, 1000, EaseType.None, 0, true));

                    // The handler is attached before the narration starts, so the "author's" cue
                    // can reach it. Lower-casing the cue text makes the match ignore case.
                    _imiqAnim14.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("author's"))
                        {
                           _questionText.HighlightText("author's purpose", 1);
                           _authorsPurposeText.FadeOut(1000f);
                         }
                    };

                    AudioManager.PlaySfx(_wordsFallIntoQuestion, .5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim14));

                break;

                case 2:

                    _authorsPurpose.Dispose();
                    _authorsPurposeText.Dispose();

                    // The _imiq67 narration plays only when L1 and L2 differ. Otherwise a
                    // Delay(60) is waited on instead.
                    if (!Student.L1.Equals(Student.L2))
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq67));

                    }
                    else
                    {
                        StateManager.WaitFor(Delay(60));

                    }
                    break;

                case 3:

                    _questionText.Dispose();
                    _answerText1.Dispose();
                    _answerText2.Dispose();
                    _animTextBox.Dispose();
                    _imiqAnim15.Location = new Point(0 , 0 );

                    StateManager.WaitFor(_imiqAnim15.Play(true));
                    AudioManager.PlaySfx(_bloopbloopbloopbloop, .5f);
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.Play(_imiq68));
                    // The video is set up while _imiq68 plays, so it is ready to start in step 5.
                    _imiqAnim1 = InitializeVideo("IMIQ_anim1");
                    break;


                case 5:

                    // _imiqAnim15 is disposed only when the video takes its place.
                    _imiqAnim15.Dispose();
                    _imiqAnim1.Location = new Point(0 , 0 );

                    StateManager.WaitFor(_imiqAnim1.Play());
                    break;
                case 6:

                    _imiqAnim1.Dispose();
                    // The video is disposed before the jump to state 20.
                    StateManager.GoToState(20);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }
        #endregion
    }
}
