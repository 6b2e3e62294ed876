/*
 * Extends the instruction component contract with test hooks: a switch to skip media downloads,
 * string-keyed views of its graphics, texts and audio sequences, its hitbox, action wait event and
 * clock, and a way to trigger its button.
 */
using System.Collections.Generic;

using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public interface IInstructionComponentForTest : IInstructionComponent
    {
        bool SkipMediaDownloads { get; set; }
        Dictionary<string, IGraphic> Test_Graphics { get; }
        Dictionary<string, IText> Test_Texts { get; }
        Dictionary<string, AudioSequence> Test_Audios { get; }
        IRectangleSprite Test_Hitbox { get; }
        WaitEvent Test_ActionWaitEvent { get; }
        void Test_ActivateButton();
        IDateTime Test_DateTime { get; }
    }
}
