/*
 * Parses JSON into multiple-choice settings, one question's data or a list of answer data, each
 * from its own string.
 */
using ValneRex.Components.CommonData;
using ValneRex.Components.MultipleChoiceComponent;
using System.Collections.Generic;

namespace ValneRex.Factory.MultipleChoiceComponent
{
	public interface IMultipleChoiceComponentDataFactory
	{
		IMultipleChoiceComponentData Create(string json);
        IQuestionData CreateQuestionData(string json);
		List<IAnswerData> CreateAnswerData(string json);
    }
}
