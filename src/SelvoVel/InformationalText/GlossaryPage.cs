/*
 * Builds a glossary page on the right side of a textbook from a word-to-definition dictionary,
 * giving each entry a text block and an audio sequence of word, optional L1 translation and
 * definition. Entries are created in dictionary enumeration order, so audio clip numbers follow
 * that order, and are then sorted by word before being stacked down the page. Presses on any entry
 * are re-raised through the page's own three events with the entry's text. The remaining methods
 * apply enable, flash, highlight and dispose operations across every entry or one matching word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;
using QuaviTix.Extensions;

namespace SelvoVel.InformationalText
{
    public class GlossaryPage : TextBookPage, IDisposable
    {
        #region Constant Variables

        private const int TITLE_FONT_SIZE = 24;
        private const int WORD_FONT_SIZE = 20;

        private const double FONT_TO_PIXEL_RATIO = 5.0/3.0;
        private const FontFamily NORMAL_FONT = FontFamily.Arial;

        #endregion

        /// <summary>
        /// Each item pairs the glossary word (the sort and lookup key) with its on-screen text and
        /// its narration sequence.
        /// </summary>
        private readonly List<Tuple<string, Tuple<IText, AudioSequence>>> GlossaryTexts;

        private EventHandler<GlossaryDefinitionEventArgs> _glossaryDefinitionPressBegan;
        private EventHandler<GlossaryDefinitionEventArgs> _glossaryDefinitionPressEnded;
        private EventHandler<GlossaryDefinitionEventArgs> _glossaryDefinitionPressed;

        public event EventHandler<GlossaryDefinitionEventArgs> GlossaryDefinitionPressBegan
        {
            add { _glossaryDefinitionPressBegan += value; }
            remove { _glossaryDefinitionPressBegan -= value; }
        }

        public event EventHandler<GlossaryDefinitionEventArgs> GlossaryDefinitionPressEnded
        {
            add { _glossaryDefinitionPressEnded += value; }
            remove { _glossaryDefinitionPressEnded -= value; }
        }

        public event EventHandler<GlossaryDefinitionEventArgs> GlossaryDefinitionPressed
        {
            add { _glossaryDefinitionPressed += value; }
            remove { _glossaryDefinitionPressed -= value; }
        }

        public GlossaryPage(Activity activity, TextBook parentBook, Dictionary<string, string> glossaryWords, double width = 355, double height = 547)
            : base(activity, parentBook, Side.Right, null, width, height)
        {
            Type = ContentType.Glossary;

            GlossaryTexts = new List<Tuple<string, Tuple<IText, AudioSequence>>>();
            var i = 0;

            // Leaves an 8-pixel margin inside the background for the title and every entry.
            double textWidth = Background.Width - 8;
            var title = Activity.InitializeText("Glossary", textWidth, 40,
                new Point(0,17), Background, TITLE_FONT_SIZE,
                autoResize:true);
            title.TextAlignment = TextAlignment.Left;

            foreach (var word in glossaryWords.Keys)
            {
                // The clip number comes from the loop counter, so the first key enumerated gets
                // GlossaryWord1 and GlossaryDef1, whatever its alphabetical position after
                // sorting.
                var audioSeq =
                    Activity.InitializeAudioSequence(
                        Activity.InitializeAudio(String.Format("GlossaryWord{0}", (i + 1)), AudioType.Scripted,
                            AudioRequirement.Necessary, true));
                // A translated clip is inserted between word and definition only when the
                // student's two languages differ.
                if (Student.L1 != Student.L2)
                {
                    audioSeq.Audios.Add(Activity.InitializeAudio(String.Format("GlossaryWord{0}L1", (i + 1)),
                        AudioType.Translated, AudioRequirement.Necessary, true));
                }
                audioSeq.Audios.Add(Activity.InitializeAudio(String.Format("GlossaryDef{0}", (i + 1)), AudioType.Scripted,
                    AudioRequirement.Necessary, true));
               
                // The text is created at an empty point with zero height; its real location is set
                // after sorting, and its height comes from autoResize.
                GlossaryTexts.Add(new Tuple<string, Tuple<IText, AudioSequence>>(word,
                    new Tuple<IText, AudioSequence>(Activity.InitializeText("<b>" + word + ":</b> " + glossaryWords[word],
                        textWidth, 0, new Point(), Background, WORD_FONT_SIZE, autoResize:true),audioSeq)));
                // Indexing by i is valid here because nothing has been sorted yet, so item i is
                // the one just added.
                var glossaryTuple = GlossaryTexts[i].Item2;
                var glossaryText = glossaryTuple.Item1;

                glossaryText.FontFamily = FontFamily.Arial;
                glossaryText.SetHighlightColor(PageDefaults.TEXT_COLOR);
                // The handlers capture this iteration's glossaryText, so each re-raised event
                // carries the text of the entry that was pressed.
                glossaryText.PressBegan += (s, e) => _glossaryDefinitionPressBegan.RaiseEvent(s, new GlossaryDefinitionEventArgs{GlossaryText = glossaryText.GetText()});
                glossaryText.PressEnded += (s, e) => _glossaryDefinitionPressEnded.RaiseEvent(s, new GlossaryDefinitionEventArgs { GlossaryText = glossaryText.GetText() });
                glossaryText.Pressed += (s, e) => _glossaryDefinitionPressed.RaiseEvent(s, new GlossaryDefinitionEventArgs { GlossaryText = glossaryText.GetText() });

                i++;
            }

            // Ordinal comparison is case-sensitive by character code, so "Zebra" sorts before
            // "apple".
            GlossaryTexts.Sort((a, b) => String.Compare(a.Item1, b.Item1, StringComparison.Ordinal));
            // Entries stack from y = 55 with a 10-pixel gap: heights 30 and 50 place them at 55
            // and 95, and the next would go at 155.
            double locationY = 55;
            foreach (var text in GlossaryTexts.Select(tuple => tuple.Item2.Item1))
            {
                text.Location = new Point(0, locationY);
                locationY += text.Height + 10;
            }


        }

        public override void Enable()
        {
            EnableGlossaryWords();
        }

        public override void Disable()
        {
            DisableGlossaryWords();
        }

        public void EnableGlossaryWords()
        {
            GlossaryTexts.ForEach(tuple => tuple.Item2.Item1.Enable());
        }

        public void DisableGlossaryWords()
        {
            GlossaryTexts.ForEach(tuple => tuple.Item2.Item1.Disable());
        }

        public void StartFlashing()
        {
            // Only enabled entries start flashing, while StopFlashing stops every entry.
            GlossaryTexts.ForEach(delegate(Tuple<string, Tuple<IText, AudioSequence>> tuple)
            {
                if (tuple.Item2.Item1.IsEnabled)
                    tuple.Item2.Item1.StartFlashing();
            });
        }

        public void StopFlashing()
        {
            GlossaryTexts.ForEach( tuple => tuple.Item2.Item1.StopFlashing());
        }

        public void Highlight()
        {
            GlossaryTexts.ForEach(delegate(Tuple<string, Tuple<IText, AudioSequence>> tuple)
            {
                if (tuple.Item2.Item1.IsEnabled)
                    tuple.Item2.Item1.Highlight();
            });
        }

        public void Unhighlight()
        {
            GlossaryTexts.ForEach(tuple => tuple.Item2.Item1.Unhighlight());
        }

        /// <summary>
        /// Matches the dictionary key exactly, and because keys are unique at most one entry is
        /// highlighted.
        /// </summary>
        public void Highlight(string glossaryWord)
        {
            GlossaryTexts.ForEach(delegate(Tuple<string, Tuple<IText, AudioSequence>> tuple)
            {
                if (tuple.Item1 != glossaryWord) return;
                tuple.Item2.Item1.HighlightAllText();
            });
        }

        public void Unhighlight(string glossaryWord)
        {
            GlossaryTexts.ForEach(delegate(Tuple<string, Tuple<IText, AudioSequence>> tuple)
            {
                if (tuple.Item1 != glossaryWord) return;
                tuple.Item2.Item1.UnHighlightAllText();
            });

        }

        public AudioWaitEvent PlayGlossaryAndDefinition(IText glossaryEntry)
        {
            // Compares by reference and throws if the given text is not exactly one entry of this
            // page.
            var pair = GlossaryTexts.Single(text => text.Item2.Item1 == glossaryEntry);
            return Activity.AudioManager.Play(pair.Item2.Item2);
        }

        /// <summary>
        /// Disposes only the entry texts; the title text is not kept in a field.
        /// </summary>
        public void Dispose()
        {
            foreach (var item1 in GlossaryTexts)
            {
                item1.Item2.Item1.Dispose();
            }
        }
    }

    public class GlossaryDefinitionEventArgs : EventArgs
    {
        public string GlossaryText { get; set; }
    }
}
