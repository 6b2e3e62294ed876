/*
 * Event handlers for the intro and for the bats, hibernation, shark and sand map sections,
 * subscribed to audio start/end and sprite press/release events. Each audio-start or press handler
 * turns a visual cue on, and its matching end or release handler turns the same cue off, so both
 * halves of a pair must be subscribed or the cue stays on. Detail sprites flash while their audio
 * plays but are only highlighted while pressed. Continue handlers send StateManager to a fixed
 * state number. The single _mostlyAbout sprite is driven by the intro and by three section regions
 * alike.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Event;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Manager;

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        #region Intro

        /// <summary>
        /// Audio and press both toggle the same highlight on _mostlyAbout, so releasing the sprite
        /// while its audio still plays clears the highlight early, and the audio ending clears it
        /// during a press.
        /// </summary>
        private void IntroMostlyAboutAudioStarted(object s, AudioEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void IntroMostlyAboutAudioEnded(object s, AudioEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void IntroMostlyAboutPressed(object s, PressEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void IntroMostlyAboutReleased(object s, PressEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void IntroContinuePressed(object s, PressEventArgs e)
        {
            // Switches to state 12; the handler does no cleanup of its own before leaving.
            StateManager.GoToState(12);
        }

        #endregion

        #region Bats

        /// <summary>
        /// Each bats map part is highlighted, not flashed, for the length of its own audio clip.
        /// </summary>
        private void BatsDetailsEmptyAudioStarted(object s, AudioEventArgs e)
        {
            _batsMapDetailsEmpty.Highlight();
        }

        private void BatsDetailsEmptyAudioEnded(object s, AudioEventArgs e)
        {
            _batsMapDetailsEmpty.Unhighlight();
        }

        private void BatsDetails3FullAudioStarted(object s, AudioEventArgs e)
        {
            _batsMapDetails3Full.Highlight();
        }

        private void BatsDetails3FullAudioEnded(object s, AudioEventArgs e)
        {
            _batsMapDetails3Full.Unhighlight();
        }

        private void BatsMainEmptyAudioStarted(object s, AudioEventArgs e)
        {
            _batsMapMainEmpty.Highlight();
        }

        private void BatsMainEmptyAudioEnded(object s, AudioEventArgs e)
        {
            _batsMapMainEmpty.Unhighlight();
        }

        /// <summary>
        /// Flashes whichever box GetCorrectAnswerBox returns and disables the check button as the
        /// answer audio begins.
        /// </summary>
        private void CorrectAnswerAudioStarted(object s, AudioEventArgs e)
        {
            GetCorrectAnswerBox().StartFlashing();
            _checkButton.Disable(true);
        }

        /// <summary>
        /// Only the flashing is stopped here, so the check button is left disabled after the audio
        /// ends. GetCorrectAnswerBox is called again, and it has to return the same box as at audio
        /// start for that flashing to stop.
        /// </summary>
        private void CorrectAnswerAudioEnded(object s, AudioEventArgs e)
        {
            GetCorrectAnswerBox().StopFlashing();
        }

        #endregion

        #region Hibernation

        /// <summary>
        /// Flashing during narration and highlighting on press are separate calls on the same
        /// sprite, so a press during the audio overlaps with the flashing.
        /// </summary>
        private void HibernationDetailAudioStarted(object s, AudioEventArgs e)
        {
            _hibernationMapDetail1Empty.StartFlashing();
        }

        private void HibernationDetailAudioEnded(object s, AudioEventArgs e)
        {
            _hibernationMapDetail1Empty.StopFlashing();
        }

        private void HibernationDetailPressed(object s, PressEventArgs e)
        {
            _hibernationMapDetail1Empty.Highlight();
        }

        private void HibernationDetailReleased(object s, PressEventArgs e)
        {
            _hibernationMapDetail1Empty.Unhighlight();
        }

        private void HibernationDetailContinuePressed(object s, PressEventArgs e)
        {
            // The detail step leads to state 402, and the mostly-about continue below leads to
            // 403.
            StateManager.GoToState(402);
        }

        /// <summary>
        /// Same shared _mostlyAbout sprite and highlight rules as the intro handlers.
        /// </summary>
        private void HibernationMostlyAboutAudioStarted(object s, AudioEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void HibernationMostlyAboutAudioEnded(object s, AudioEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void HibernationMostlyAboutPressed(object s, PressEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void HibernationMostlyAboutReleased(object s, PressEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void HibernationMainIdeaContinuePressed(object s, PressEventArgs e)
        {
            StateManager.GoToState(403);
        }

        #endregion

        #region Shark

        /// <summary>
        /// Shark handlers mirror the hibernation ones, differing only in the sprite and the target
        /// states 502 and 503.
        /// </summary>
        private void SharkDetailAudioStarted(object s, AudioEventArgs e)
        {
            _sharkMapDetail1Empty.StartFlashing();
        }

        private void SharkDetailAudioEnded(object s, AudioEventArgs e)
        {
            _sharkMapDetail1Empty.StopFlashing();
        }

        private void SharkDetailPressed(object s, PressEventArgs e)
        {
            _sharkMapDetail1Empty.Highlight();
        }

        private void SharkDetailReleased(object s, PressEventArgs e)
        {
            _sharkMapDetail1Empty.Unhighlight();
        }

        private void SharkDetailContinuePressed(object s, PressEventArgs e)
        {
            StateManager.GoToState(502);
        }

        private void SharkMostlyAboutAudioStarted(object s, AudioEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void SharkMostlyAboutAudioEnded(object s, AudioEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void SharkMostlyAboutPressed(object s, PressEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void SharkMostlyAboutReleased(object s, PressEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void SharkMainIdeaContinuePressed(object s, PressEventArgs e)
        {
            StateManager.GoToState(503);
        }

        #endregion

        #region Sand

        /// <summary>
        /// Sand handlers follow the same pattern, with target states 602 and 603.
        /// </summary>
        private void SandDetailAudioStarted(object s, AudioEventArgs e)
        {
            _sandMapDetail1Empty.StartFlashing();
        }

        private void SandDetailAudioEnded(object s, AudioEventArgs e)
        {
            _sandMapDetail1Empty.StopFlashing();
        }

        private void SandDetailPressed(object s, PressEventArgs e)
        {
            _sandMapDetail1Empty.Highlight();
        }

        private void SandDetailReleased(object s, PressEventArgs e)
        {
            _sandMapDetail1Empty.Unhighlight();
        }

        private void SandDetailContinuePressed(object s, PressEventArgs e)
        {
            StateManager.GoToState(602);
        }

        private void SandMostlyAboutAudioStarted(object s, AudioEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void SandMostlyAboutAudioEnded(object s, AudioEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void SandMostlyAboutPressed(object s, PressEventArgs e)
        {
            _mostlyAbout.Highlight();
        }

        private void SandMostlyAboutReleased(object s, PressEventArgs e)
        {
            _mostlyAbout.Unhighlight();
        }

        private void SandMainIdeaContinuePressed(object s, PressEventArgs e)
        {
            StateManager.GoToState(603);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// The Let's Go button on the nav bar is lit only for the length of the audio that mentions it.
        /// </summary>
        private void HelpButtonAudioStarted(object s, AudioEventArgs e)
        {
            NavBar.Highlight(NavBarButton.LetsGo);
        }

        private void HelpButtonAudioEnded(object s, AudioEventArgs e)
        {
            NavBar.Unhighlight(NavBarButton.LetsGo);
        }

        #endregion
    }
}
