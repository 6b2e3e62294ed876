/*
 * Waits on a video until it is disposed, interrupted or finished. Each IsFinished read that
 * returns true calls Completed on the video, so repeated checks call it again. Interrupt stops the
 * video and sets the flag only if it is playing.
 */
using ValneRex.Framework;
using ValneRex.Sprites;

namespace ValneRex.Event
{
    public class VideoWaitEvent : WaitEvent
    {
        private readonly IVideo _video;

        public bool Interrupted { get; set; }

        public VideoWaitEvent(IVideo video)
        {
            _video = video;
        }

        public override bool IsFinished
        {
            get
            {
                var isFinished = _video.IsDisposed || Interrupted || _video.MovieFinished;
                if (isFinished)
                {
                    _video.Completed();
                }

                return isFinished;
            }
        }

        public override void Interrupt()
        {
            if (!_video.IsPlaying) return;

            _video.Stop();

            Interrupted = true;
        }
    }
}
