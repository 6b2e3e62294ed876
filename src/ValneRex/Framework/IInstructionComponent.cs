/*
 * Extends the template item with a settable instruction segment and percent correct, with graphic,
 * audio, video and button steps, and with a timeout that can be queried and interrupted.
 */
using System;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    public interface IInstructionComponent : ICommonTemplateItem, IDisposable
    {
        InstructionSetSegment InstructionSetSegment { get; set; }
        int PercentCorrect { get; set; }

        void MoveGraphic();
        void PlayAudio();
        void PlayVideo();
        void EnableButton();
        void ShowGraphic();
        void EndInstructionOn();
        /// <summary>
        /// Returns the video duration as a double.
        /// </summary>
        double VideoDuration();
        bool IsInTimeout { get; }
        void InterruptTimeout();
    }
}
