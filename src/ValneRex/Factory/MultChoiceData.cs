/*
 * Holds the settings for a multiple-choice item. The constructor takes the question parts and the
 * answers, then fills every other property with a default: horizontal orientation, font size 20,
 * zero for each size and null for each graphic name, color and media set. The subclass adds a
 * randomize flag that defaults to true, plus names for the correct and incorrect boxes. Callers
 * change any of these afterwards through the public setters.
 */
using System.Collections.Generic;

using QuaviTix;
using ValneRex.Framework;
using ValneRex.Enum;
using ValneRex.Media;

namespace ValneRex.Factory
{
	public class MultChoiceData
	{
		/// <summary>
		/// Question parts are keyed by string, so each key holds one Question.
		/// </summary>
		public Dictionary<string, Question> QuestionParts { get; set; }
		public List<Answer> Answers { get; set; }
		public Orientation Orientation { get; set; }
		public uint TextFontSize { get; set; }
		/// <summary>
		/// The sizes are unsigned, so they cannot be negative; 0 is what the constructor leaves
		/// until a caller sets them.
		/// </summary>
		public uint Width { get; set; }
		public uint Height { get; set; }
		public uint QuestionAreaWidth { get; set; }
		public uint QuestionAreaHeight { get; set; }
		public uint AnswerAreaWidth { get; set; }
		public uint AnswerAreaHeight { get; set; }
		public IMediaSet MediaSet { get; set; }
		public string QuestionBoxName { get; set; }
		public string QuestionBoxHighlightName { get; set; }
		public string QuestionBoxDimName { get; set; }
		public string AnswerBoxName { get; set; }
		public string AnswerBoxHighlightName { get; set; }
		public string AnswerBoxDimName { get; set; }
		public string QuestionCustomForeground { get; set; }
		public string QuestionCustomBackground { get; set; }

		public MultChoiceData(Dictionary<string, Question> questionParts, List<Answer> answers)
		{
			this.QuestionParts = questionParts;
			this.Answers = answers;
			this.Orientation = Orientation.Horizontal;
			this.TextFontSize = 20;
			this.Width = 0;
			this.Height = 0;
			this.QuestionAreaWidth = 0;
			this.QuestionAreaHeight = 0;
			this.AnswerAreaWidth = 0;
			this.AnswerAreaHeight = 0;
			this.MediaSet = null;
			this.QuestionBoxName = null;
			this.QuestionBoxHighlightName = null;
			this.QuestionBoxDimName = null;
			this.AnswerBoxName = null;
			this.AnswerBoxHighlightName = null;
			this.AnswerBoxDimName = null;
			this.QuestionCustomForeground = null;
			this.QuestionCustomBackground = null;
		}
	}

	public class MultCorrectData : MultChoiceData
	{
		public bool Randomize { get; set; }
		public string CorrectBoxName { get; set; }
		public string IncorrectBoxName { get; set; }

		/// <summary>
		/// The base constructor runs first and sets the shared defaults; only the three added
		/// properties are set here.
		/// </summary>
		public MultCorrectData(Dictionary<string, Question> questionParts, List<Answer> answers) : base(questionParts, answers)
		{
			this.Randomize = true;
			this.CorrectBoxName = null;
			this.IncorrectBoxName = null;
		}
	}
}
