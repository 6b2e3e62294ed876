/*
 * Builds a multiple-choice component from one question, a list of answers, a skill name and
 * component settings, under an optional parent sprite.
 */
using ValneRex.Components.CommonData;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Sprites;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IMultipleChoiceComponentFactory
    {
        IMultipleChoiceComponent Create(IQuestionData questionData, IList<IAnswerData> answerDatas,
            string skillName, IMultipleChoiceComponentData multipleChoiceComponentData, ISprite parent = null);
    }
}
