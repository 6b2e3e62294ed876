/*
 * Makes instruction items for the standard, assessment, sentence builder, hidden objects and
 * review templates. Each takes a media set, an instruction set and a percent correct, and the
 * hidden objects version also takes an optional map from sprites to flags.
 */
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Media;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface ICommonTemplateItemsFactory
    {
        ICommonTemplateItem CreateInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect);

        ICommonTemplateItem CreateAssessmentInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect);

        ICommonTemplateItem CreateSentenceBuilderInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect);
        ICommonTemplateItem CreateHiddenObjectsInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect, Dictionary<Sprites.ISprite, bool> reviewObjects = null);

        ICommonTemplateItem CreateReviewInstructionComponent(IMediaSet mediaSet, InstructionSet instructionSet, int percentCorrect);
    }
}
