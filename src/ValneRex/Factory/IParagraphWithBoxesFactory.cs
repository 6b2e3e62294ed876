/*
 * Creates a paragraph with boxes from a sentence with blanks, a font size, a width and a height.
 * The second overload also takes the correct answers.
 */
using ValneRex.Components;
using System.Collections.Generic;

namespace ValneRex.Factory
{
	public interface IParagraphWithBoxesFactory
	{
        IParagraphWithBoxes Create(string sentenceWithBlanks, int fontSize, int width, int height);
        IParagraphWithBoxes Create(string sentenceWithBlanks, int fontSize, int width, int height, List<string> correctAnswers);
	}
}
