/*
 * Has the learner drag the answer texts into order and checks that order when the check button is
 * pressed. Initialize builds the answer list from the question data and creates a hidden drag
 * component. SetUp places the component under the question text and shows it either at once or
 * when the drag-boxes instruction starts, depending on whether any question has been answered yet.
 * Finishing a drag enables the check button.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PassageComprehensionDragToOrder : PassageComprehensionPlayer
    {
        IAudio _dragTheBoxes;
        IDragToOrder _dragComponent;
        List<StringOrderPair> _theAnswerList;
        private readonly IDragToOrderFactory _dragToOrderFactory;

        public PassageComprehensionDragToOrder(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory, IDragToOrderFactory dragFactory) : base(dependencies, scrollPaneFactory)
        {
            ShouldRandomize = false;
            SetUpAnswers = false;
            AllowsMultipleCorrects = true;
            _dragToOrderFactory = dragFactory;
        }

        public IDragToOrder test_dragComponent { get { return _dragComponent; } }

        public override Interface.Event.WaitEvent[] Initialize()
        {
            var waitEvents = Enumerable.ToList(base.Initialize());

            _theAnswerList = GetAnswers();

            _dragTheBoxes = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_dragboxes_audio",
                GetAudioTypeByAudioName("PPT_instruction_dragboxes_audio"), Interface.Enum.AudioRequirement.Required);

            // The component is created hidden. SetUp later moves it from this Y of 250 to just
            // below the question text, and SetUpTheDragComponent reveals it.
            _dragComponent = _dragToOrderFactory.CreateWithMediaset(MediaSet, "temp_check", "temp_x", _theAnswerList, new Point(435, 250), 310, 24, FontFamily.HelveticaBlack);
            _dragComponent.Visible = false;
            
            QuestionDisposables.Add(_dragComponent);

            waitEvents.Add(_dragTheBoxes.Download());
            waitEvents.Add(_dragComponent.Download());

            return waitEvents.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            var locY = QuestionText.Y + QuestionText.Height + 25;

            _dragComponent.Location = new Point(435, locY);

            // The drag-boxes instruction replaces the first question audio, and the
            // click-to-submit audio, when present, is appended at the end.
            QuestionAudioSequence.Audios[0] = _dragTheBoxes;

            if (ClickHereToSubmit != null)
            {
                QuestionAudioSequence.Audios.Add(ClickHereToSubmit);
            }

            // Before any question has been answered, the boxes appear only when the drag-boxes
            // instruction starts playing; after that they appear straight away.
            if (TestResults.AnsweredQuestionIds.Count == 0)
            {
                _dragTheBoxes.Started += DragTheBoxesStarted;
            }
            else
            {
                SetUpTheDragComponent();
            }
        }

        public override void Play()
        {
            base.Play();

            if (IsFirstTime)
            {
                AudioManager.PlayInstruction(_dragTheBoxes, false);
            }
        }

        public override void Dispose()
        {
            // In C#, removing a handler that was never attached has no effect, so these lines hold
            // whichever SetUp path ran.
            _dragTheBoxes.Started -= DragTheBoxesStarted;

            _dragComponent.PressEnded -= OnDragEnded;

            base.Dispose();
        }

        private void DragTheBoxesStarted(object sender, AudioEventArgs audioEventArgs)
        {
            SetUpTheDragComponent();
        }

        private void SetUpTheDragComponent()
        {
            // The Visible check makes the setup run once, so the handler is attached once and the
            // order is shuffled once. Layout runs after Shuffle, so the boxes are placed in the
            // shuffled order.
            if (!_dragComponent.Visible)
            {                
                _dragComponent.TextBackgroundColor = new Color(119,97,168);
                _dragComponent.HighlightColor = new Color(255, 226, 122);
                _dragComponent.HighlightOnDrag = true;
                _dragComponent.Enable();
                _dragComponent.PressEnded += OnDragEnded;
                _dragComponent.Shuffle();
                _dragComponent.Layout();
                _dragComponent.Visible = true;
            }
        }

        private void OnDragEnded(object sender, System.EventArgs e)
        {
            // After each finished drag, the click-here prompt becomes the last instruction and the
            // learner can submit.
            AudioManager.SetLastInstruction(ClickHereAudio);

            CheckButton.Ungray();
            CheckButton.Enable();
        }

        protected override void CheckButtonPressed(object sender, PressEventArgs e)
        {
            // On a correct order every option is highlighted before the base check runs; the cast
            // requires each option to implement IHighlightable.
            var result = _dragComponent.CheckAnswers(false, false);
            if (result)
            {
                foreach (var option in Options)
                {
                    var thisOption = (IHighlightable)option;
                    thisOption.Highlight();
                }
            }

            base.CheckButtonPressed(sender, e);
        }

        /// <summary>
        /// Pairs each option text with its position in the question data, and that position is the
        /// target order. For example, options A, B, C give (A,0), (B,1), (C,2).
        /// </summary>
        private List<StringOrderPair> GetAnswers()
        {
            //create the list of answers
            var sorted = Data.TestQuestionTestOptions.ToList();

            return sorted.Select((t, i) => new StringOrderPair(t.Text, i)).ToList();
        }
    }
}
