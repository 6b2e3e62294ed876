/*
 * Declares a disposable audio player. Callers load it with SetAudio and drive it with Play, Pause
 * and Stop, and it is laid out on screen through its container, play, pause and slider sprites.
 * Playback state is read back through TotalTime, Time, SliderPosition and IsPlaying. Separate
 * enable switches cover the whole player, the play button and the slider. Download returns
 * WaitEvent objects that callers can wait on.
 */
using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IAudioPlayer : IDisposable
    {
        float TotalTime { get; }
        float Time { get; }
        double SliderPosition { get; }
        bool IsPlaying { get; }
        bool IsEnabled { get; }
        bool IsPlayButtonEnabled { get; }
        bool IsSliderEnabled { get; }

        void SetAudio(IAudio newAudio);

        void Play();

        void Play(float startTime);

        void Pause();

        void Stop();

        void Enable();

        void Disable();

        void EnablePlayButton();

        void DisablePlayButton();

        void EnableSlider();

        void DisableSlider();

        WaitEvent[] Download();

        void Layout();

        IGraphic ContainerSprite { get; }


        ISpriteShell PlayButton { get; }

        ISpriteShell PauseButton { get; }

        ISpriteShell Slider { get; }

        ISpriteShell SliderBackdrop { get; }

        IHighlightable PlayHighlighter { get; }

        IHighlightable PauseHighlighter { get; }

        IHighlightable SliderBackdropHighlighter { get; }

        IHighlightable SliderHighlighter { get; }

        double SliderYOffset { get; set; }

        Point PlayButtonLocation { get; set; }

        Point SliderBackdropLocation { get; set; }


        event EventHandler<AudioPlayerEventArgs> AudioPlayerStarted;
        event EventHandler<AudioPlayerEventArgs> AudioPlayerStopped;
        /// <summary>
        /// Raised for slider moves made by the user, and carries press arguments rather than the
        /// audio arguments of the start and stop events.
        /// </summary>
        event EventHandler<PressEventArgs> SliderMovedByUser;
    }
}
