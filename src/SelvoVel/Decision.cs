using System;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;

namespace SelvoVel
{
    /// <summary>
    /// Holds the answer options of one question. Every press on any option raises OnDecisionMade,
    /// adds to Attempts and replaces PreviousResponse.
    /// </summary>
    public class Decision
    {
        #region Public Members & Properties

        public delegate void DecisionMadeHandler(object sender, EventArgs args);

        public Option[] Options;

        public Option PreviousResponse;

        public int Attempts { get; private set; }

        #endregion


        #region Private Members & Properties

        private readonly Interface.Factory.IRandomFactory _randomFactory;

        /// <summary>
        /// Stores the event handler for the OnDecisionMade event
        /// </summary>
        private DecisionMadeHandler _onDecisionMade;

        #endregion


        /// <summary>
        /// Constructs the decision instance with the array of options
        /// </summary>
        /// <param name="options">An array of options</param>
        /// <param name="randomFactory"></param>
        /// <param name="indices">Specific indices of options</param>
        public Decision(Option[] options, Interface.Factory.IRandomFactory randomFactory, int[] indices = null)
        {
            Options = options;
            _randomFactory = randomFactory;

            for (var i = 0; i < options.Length; i++)
            {
                // When indices is given, it must be at least as long as options. Index is set only
                // here, so it stays with its option through Shuffle while the array order changes.
                options[i].Index = indices == null ? i : indices[i];
                // The same handler serves every option, so picks are told apart only by the
                // sender.
                options[i].OnSelected += OnOnSelected;
            }
        }

        /* Events & Eventhandlers */
        public event DecisionMadeHandler OnDecisionMade
        {
            add { _onDecisionMade += value; }
            remove { _onDecisionMade -= value; }
        }

        private void OnOnSelected(object sender, EventArgs args)
        {
            // Each press counts, including repeat presses on the same option. Nothing in this
            // class resets the count.
            Attempts++;
            // Option raises OnSelected with itself as sender, so the cast yields the pressed
            // option.
            PreviousResponse = sender as Option;

            if (_onDecisionMade != null)
            {
                _onDecisionMade(sender, args);
            }
        }
        /* End of Events & Eventhandlers */


        /// <summary>
        /// Dispose all options
        /// </summary>
        public void Dispose()
        {
            foreach (var option in Options)
            {
                option.Dispose();
            }
        }

        /// <summary>
        /// Hide all options
        /// </summary>
        public void Hide()
        {
            foreach (var option in Options)
            {
                option.Visible = false;
            }
        }

        /// <summary>
        /// Leave the correct answer visible, hide the rest
        /// </summary>
        public void HideIncorrectOptions()
        {
            foreach (var option in Options)
            {
                option.Visible = option.IsCorrect;
            }
        }

        /// <summary>
        /// Show all options
        /// </summary>
        public void Show()
        {
            foreach (var option in Options)
            {
                option.Visible = true;
            }
        }

        /// <summary>
        /// Enable all options
        /// </summary>
        public void Enable()
        {
            foreach (var option in Options)
            {
                option.Enable();
            }
        }

        /// <summary>
        /// Disable all options
        /// </summary>
        public void Disable()
        {
            foreach (var option in Options)
            {
                option.Disable();
            }
        }

        /// <summary>
        /// Shuffle the options
        /// </summary>
        public void Shuffle()
        {
            // get positions
            var o = from options in Options.Cast<Option>() select options.Location;
            // The screen positions are read before the shuffle, so the layout keeps the same spots
            // and only the options trade places. For example, options at A, B and C might end up
            // with the third option at A, the first at B and the second at C.
            var positions = o.ToArray();

            // shuffle and set new positions
            Options.Shuffle(_randomFactory);
            for (var i = 0; i < Options.Length; i++)
            {
                // Location sets the whole option, audio button included, so the paired sprites
                // move as one.
                Options[i].Location = positions[i];
            }
        }

        /// <summary>
        /// Highlight the option at the given index, default is to highlight all
        /// </summary>
        /// <param name="index">index of the option to highlight - if not specified, highlights all</param>
        public void Highlight(int index = -1)
        {
            // -1 acts on every option. Any other index is an array position, which after Shuffle
            // is not the option's Index.
            if (index == -1)
            {
                foreach (var option in Options)
                {
                    option.Highlight();
                }
            }
            else
            {
                // Indexes at or past Length are ignored.
                if (index < Options.Length)
                {
                    Options[index].Highlight();
                }
            }
        }

        public void HighlightCorrect()
        {
            // Only the first correct option is highlighted. If no option is marked correct,
            // nothing happens.
            var correctAnswer = Options.FirstOrDefault(o => o.IsCorrect);

            if (correctAnswer != null)
            {
                correctAnswer.Highlight();
            }
        }

        /// <summary>
        /// Remove the highlight off the option at the given index, undefault is to unhighlight all
        /// </summary>
        /// <param name="index">index of the option to unhighlight - if not specified, unhighlights all</param>
        public void Unhighlight(int index = -1)
        {
            if (index == -1)
            {
                foreach (var option in Options)
                {
                    option.Unhighlight();
                }
            }
            else
            {
                if (index < Options.Length)
                {
                    Options[index].Unhighlight();
                }
            }
        }

        /// <summary>
        /// Start flashing the option at the given index, undefault is to flash all that have not been selected
        /// </summary>
        /// <param name="index">index of the option to flash - if not specified, flashes all that have not been selected</param>
        public void StartFlashing(int index = -1)
        {
            if (index == -1)
            {
                // Options already pressed are left out of the flash-all case.
                foreach (var option in Options)
                {
                    // This was added due to hiding a 'non-correct answer' after a user has 
                    // moved on to a slide they've already seen -- no longer flash if 
                    // hidden
                    if (!option.BeenSelected) option.StartFlashing();
                }
            }
            else
            {
                if (index < Options.Length)
                {
                    Options[index].StartFlashing();
                }
            }
        }

        /// <summary>
        /// Stop flashing the option at the given index, undefault is to stop flash all
        /// </summary>
        /// <param name="index">index of the option to stop flashing - if not specified, stops flashing all</param>
        public void StopFlashing(int index = -1)
        {
            if (index == -1)
            {
                foreach (var option in Options)
                {
                    option.StopFlashing();
                }
            }
            else
            {
                if (index < Options.Length)
                {
                    Options[index].StopFlashing();
                }
            }
        }
    }
}
