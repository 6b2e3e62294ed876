/*
 * Creates reward screens from a caller-supplied media set and a score. The graphic, audio and text
 * factories are captured once and shared by every screen made.
 */
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Media;

namespace Lanvania.Framework.Components.Factory
{
    public class SpanishRewardScreenFactory : ISpanishRewardScreenFactory
    {
        protected readonly IGraphicFactory _graphicFactory;
        protected readonly IAudioFactory _audioFactory;
        protected readonly ITextFactory _textFactory;

        public SpanishRewardScreenFactory(IGraphicFactory graphicFactory, IAudioFactory audioFactory, ITextFactory textFactory)
        {
            _graphicFactory = graphicFactory;
            _audioFactory = audioFactory;
            _textFactory = textFactory;
        }

        /// <summary>
        /// Both point counts and the progress dots flag go to the screen unchanged. This factory
        /// does no check that pointsCorrect stays within pointsTotal.
        /// </summary>
        public ISpanishRewardScreen Create(IMediaSet mediaSet, int pointsCorrect, int pointsTotal, bool progressDotsActivity)
        {
            return new SpanishRewardScreen(mediaSet, _graphicFactory, _audioFactory, _textFactory, pointsCorrect, pointsTotal, progressDotsActivity);
        }
    }
}
