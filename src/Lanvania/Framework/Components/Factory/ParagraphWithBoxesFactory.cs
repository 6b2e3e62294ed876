/*
 * Builds ParagraphWithBoxes components from a sentence in which each single underscore marks one
 * blank. Both Create overloads validate the sentence the same way and count the blanks. The
 * shorter overload fills the correct-answer list with one empty string per blank and delegates to
 * the longer one. The longer one checks the answer count and constructs the component with a
 * second, all-empty answer list of the same length.
 */
using ValneRex.Factory;                                                                                                             
using ValneRex.Framework;                                                                                                           
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Components;
using Lanvania.Framework.Components.Implementation;

namespace Lanvania.Framework.Components.Factory
{
    public class ParagraphWithBoxesFactory : IParagraphWithBoxesFactory
    {
        protected ITextFactory _textFactory;
        protected IRectangleFactory _rectangleFactory;
        protected ILogger _logger;

        public ParagraphWithBoxesFactory(ITextFactory textFactory, IRectangleFactory rectFactory, ILogger logger)
        {
            _textFactory = textFactory;
            _rectangleFactory = rectFactory;
            _logger = logger;
        }

        public IParagraphWithBoxes Create(string sentenceWithBlanks, int fontSize, int width, int height)
        {
            if (sentenceWithBlanks == null)
            {
                throw new ArgumentNullException("sentenceWithBlanks");
            }

            // A run such as "__" or "___" is rejected instead of being read as several adjacent
            // blanks.
            if (sentenceWithBlanks.IndexOf("__") >= 0)
            {
                throw new ArgumentException("Blanks within passage should consist of only a single underscore.", "sentenceWithBlanks");
            }

            // Each underscore is one blank: "The _ sat on the _." gives 2, while a sentence with
            // no underscores gives 0 and empty lists.
            int numBlanks = sentenceWithBlanks.Count(c => c == '_');
            var emptyAnswers = new List<string>();
            for (int i = 0; i < numBlanks; i++)
            {
                emptyAnswers.Add(string.Empty);
            }

            return Create(sentenceWithBlanks, fontSize, width, height, emptyAnswers);
        }

        public IParagraphWithBoxes Create(string sentenceWithBlanks, int fontSize, int width, int height, List<string> correctAnswers)
        {
            if (sentenceWithBlanks == null)
            {
                throw new ArgumentNullException("sentenceWithBlanks");
            }

            if (sentenceWithBlanks.IndexOf("__") >= 0)
            {
                throw new ArgumentException("Blanks within passage should consist of only a single underscore.", "sentenceWithBlanks");
            }

            int numBlanks = sentenceWithBlanks.Count(c => c == '_');
            // correctAnswers must be non-null here, and for the example above it must hold exactly
            // 2 entries.
            if (correctAnswers.Count != numBlanks)
            {
                throw new ArgumentException("correctAnswers must contain the same number of words as the number of blanks in the sentence.", "correctAnswers");
            }

            // Kept separate from correctAnswers; it holds one empty string per blank and is passed
            // to the component as its other answer list.
            var emptyAnswers = new List<string>();
            for (int i = 0; i < numBlanks; i++)
            {
                emptyAnswers.Add(string.Empty);
            }

            return new ParagraphWithBoxes(_textFactory, _rectangleFactory, _logger, sentenceWithBlanks, correctAnswers, emptyAnswers, fontSize, width, height);
        }
    }
}
