/*
 * Adds passage switching to the multiple-correct passage question when it has more than one
 * passage. Initialize creates two extra instruction audios and two buttons and queues their
 * downloads. SetUp uses those objects, so it must run after Initialize: it places the buttons,
 * reworks the intro audio sequence and attaches the handlers that Dispose later removes. All of
 * this is gated on ThePassages.Count > 1, so with one passage the class behaves like its base.
 * While the switch-passages instruction plays, both buttons flash; when it stops, the highlight
 * goes back to the button of the visible passage.
 */
using System.Linq;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PassageComprehensionCompareContrast : PassageComprehensionMultCorrect
    {
        private IAudio _readThePassages;
        private IAudio _switchPassagesAudio;
        protected IButtonSprite _passage1Button;
        protected IButtonSprite _passage2Button;

        public PassageComprehensionCompareContrast(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies, scrollPaneFactory)
        {
            UnitTestPassageComp = true;
            // The attached audio is turned off only on a first showing; otherwise the base setting
            // stands.
            if (IsFirstTime)
            {
                PlayTheAttachedAudio = false;
            }
        }

        public IButtonSprite test_passage2Button { get { return _passage2Button; } }

        public override Interface.Event.WaitEvent[] Initialize()
        {
            var waitEvents = Enumerable.ToList(base.Initialize());

            // These members exist only with two or more passages; SetUp and Dispose test the same
            // count, so they never reach the fields while they are null.
            if (ThePassages.Count > 1)
            {
                _readThePassages = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_readpassages_audio",
                    GetAudioTypeByAudioName("PPT_instruction_readpassages_audio"), Interface.Enum.AudioRequirement.Required);
                _switchPassagesAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_switchpassages_audio",
                    GetAudioTypeByAudioName("PPT_instruction_switchpassages_audio"), Interface.Enum.AudioRequirement.Required);

                _passage1Button = Factory.ButtonFactory.Create(MediaSet, "PPT_button_passage1", "PPT_button_passage1_selected", "PPT_button_passage1_hi");

                _passage2Button = Factory.ButtonFactory.Create(MediaSet, "PPT_button_passage2", "PPT_button_passage2_selected", "PPT_button_passage2_hi");

                waitEvents.Add(_readThePassages.Download());
                waitEvents.Add(_switchPassagesAudio.Download());
                waitEvents.Add(_passage1Button.Download());
                waitEvents.Add(_passage2Button.Download());

                QuestionDisposables.Add(_passage1Button);
                QuestionDisposables.Add(_passage2Button);
            }

            return waitEvents.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            if (ThePassages.Count > 1)
            {
                // The read-passages audio replaces the first intro entry and the switch-passages
                // audio goes second, ahead of the rest of the base sequence; this needs at least
                // one existing entry.
                IntroAudioSequence.Audios[0] = _readThePassages;
                IntroAudioSequence.Audios.Insert(1, _switchPassagesAudio);
                _passage1Button.Resize(.9);
                _passage2Button.Resize(.9);
                // Centres button 1 on the frame's left quarter line and button 2 on its right one.
                // With frame X 100, width 400 and button width 80, button 1 lands at
                // 100+200-100-40 = 160 (centre 200) and button 2 at 100+200+100-40 = 360 (centre
                // 400).
                _passage1Button.Location = new Point(PassageTextFrame.Location.X + (PassageTextFrame.Width / 2) - (PassageTextFrame.Width / 4) - (_passage1Button.Width / 2), 27);
                _passage2Button.Location = new Point(PassageTextFrame.Location.X + (PassageTextFrame.Width / 2) + (PassageTextFrame.Width / 4) - (_passage2Button.Width / 2), 27);

                _passage1Button.ZIndex += 12;
                _passage2Button.ZIndex += 12;

                _passage1Button.Enable();
                _passage2Button.Enable();
                // Only the first passage's icon stays visible, which matches button 1 being
                // highlighted as the passage shown at the start.
                PassageIcons.Last().Visible = false;
                _passage1Button.Highlight();
                _switchPassagesAudio.Started += SwitchPassagesStarted;
                _switchPassagesAudio.Stopped += SwitchPassagesStopped;

                _passage1Button.Pressed += SwitchPassageButtonPressed;
                _passage2Button.Pressed += SwitchPassageButtonPressed;
            }
        }

        public override void Dispose()
        {
            if (ThePassages.Count > 1)
            {
                _switchPassagesAudio.Started -= SwitchPassagesStarted;
                _switchPassagesAudio.Stopped -= SwitchPassagesStopped;
                _passage1Button.Pressed -= SwitchPassageButtonPressed;
                _passage2Button.Pressed -= SwitchPassageButtonPressed;
            }

            base.Dispose();
        }

        public override void PlayQuestionPart()
        {
            // Once the base has played the question part, every passage icon is disposed; the
            // icons stay in PassageIcons.
            base.PlayQuestionPart();
            foreach (var icon in PassageIcons)
            {
                icon.Dispose();
            }
        }

        /// <summary>
        /// Pressing the button of the passage already shown does nothing. Otherwise the pressed
        /// button's pane is shown and the other pane hidden, and the highlight moves to the pressed
        /// button, so the highlight marks the visible passage. Icons are swapped only while the
        /// first icon entry is non-null.
        /// </summary>
        public virtual void SwitchPassageButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            var thisButton = (IButtonSprite)sender;
            if (!thisButton.IsHighlighted)
            {
                if (thisButton == _passage1Button)
                {
                    ScrollPanes[1].Visible = false;
                    ScrollPanes[0].Visible = true;
                    if (PassageIcons[0] != null)
                    {
                        PassageIcons[1].Visible = false;
                        PassageIcons[0].Visible = true;
                    }
                    _passage1Button.Highlight();
                    _passage2Button.Unhighlight();
                }
                else
                {
                    ScrollPanes[0].Visible = false;
                    ScrollPanes[1].Visible = true;
                    if (PassageIcons[0] != null)
                    {
                        PassageIcons[0].Visible = false;
                        PassageIcons[1].Visible = true;
                    }
                    _passage2Button.Highlight();
                    _passage1Button.Unhighlight();
                }
            }
        }

        /// <summary>
        /// Stops the flashing begun in SwitchPassagesStarted and returns both buttons to their
        /// normal image. It then re-highlights button 1 if pane 0 is visible, otherwise button 2.
        /// </summary>
        private void SwitchPassagesStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _passage1Button.ButtonDepressed.StopFlashing();
            _passage2Button.ButtonDepressed.StopFlashing();
            _passage1Button.ShowNormal();
            _passage2Button.ShowNormal();
            if (ScrollPanes[0].Visible)
            {
                _passage1Button.Highlight();
            }
            else
            {
                _passage2Button.Highlight();
            }
        }

        /// <summary>
        /// While the switch-passages instruction plays, both buttons show their depressed sprite,
        /// which flashes with the normal sprite set as its highlight image.
        /// </summary>
        private void SwitchPassagesStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _passage1Button.ShowDepressed();
            _passage2Button.ShowDepressed();

            _passage1Button.ButtonDepressed.HighlightSprite = _passage1Button.ButtonNormal;
            _passage2Button.ButtonDepressed.HighlightSprite = _passage2Button.ButtonNormal;

            _passage1Button.ButtonDepressed.StartFlashing();
            _passage2Button.ButtonDepressed.StartFlashing();
        }
    }
}
