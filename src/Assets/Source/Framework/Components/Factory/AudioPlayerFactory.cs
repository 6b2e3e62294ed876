/*
 * Builds audio player components from a media set and the names of the sprites and sounds they
 * use. The constructor captures the graphic, audio, timer and audio-manager services once.
 * CreateWithMediaset checks the required arguments and then hands them, with those services, to a
 * new AudioPlayer. Each call yields a separate player, and the factory keeps no state besides the
 * injected services.
 */
using Assets.Source.Framework.Components.Implementation;
using SelvoVel;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Media;
using System;

namespace Assets.Source.Framework.Components.Factory
{
    public class AudioPlayerFactory : IAudioPlayerFactory
    {
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IAudioFactory AudioFactory;
        protected readonly IActivityTimerFactory TimerFactory;
        protected readonly IAudioManager AudioManager;

        /// <summary>
        /// The four services stored here are shared by every player this instance creates.
        /// </summary>
        public AudioPlayerFactory(
            IGraphicFactory graphicFactory,
            IAudioFactory audioFactory,
            IActivityTimerFactory timerFactory,
            IAudioManager audioManager)
        {
            GraphicFactory = graphicFactory;
            AudioFactory = audioFactory;
            TimerFactory = timerFactory;
            AudioManager = audioManager;
        }

        /// <summary>
        /// The Hi and Gray names are optional and default to empty strings, which are forwarded
        /// unchecked; startLocation defaults to the default value of Point, and timerInterval to
        /// 500.
        /// </summary>
        public IAudioPlayer CreateWithMediaset(
            IMediaSet mediaSet,
            string audioName,
            string containerSpriteName,
            string sliderName,
            string sliderBackdropName,
            string playPauseButtonName,
            string playPauseHighlightButtonName,
            string sliderNameHi = "",
            string sliderBackdropNameHi = "",
            string playButtonNameHi = "",
            string pauseButtonNameHi = "",
            string sliderNameGray = "",
            string sliderBackdropNameGray = "",
            string playButtonNameGray = "",
            string pauseButtonNameGray = "",
            Point startLocation = new Point(),
            int timerInterval = 500)
        {
            // Any null media set or any null or empty name among the six required ones throws
            // before a player is built; for example, sliderBackdropName "" throws even when all
            // the others are set. The message is the same for each case and does not say which
            // argument failed.
            if (mediaSet == null ||
                String.IsNullOrEmpty(audioName) ||
                String.IsNullOrEmpty(containerSpriteName) ||
                String.IsNullOrEmpty(sliderName) ||
                String.IsNullOrEmpty(sliderBackdropName) ||
                String.IsNullOrEmpty(playPauseButtonName) ||
                String.IsNullOrEmpty(playPauseHighlightButtonName))
            {
                throw new ArgumentException("The MediaSet and all media names must be non-null and non-empty to use this factory method.");
            }

            // Arguments keep their order, with the four stored services inserted right after
            // mediaSet.
            return new AudioPlayer(
                mediaSet,
                GraphicFactory,
                AudioFactory,
                TimerFactory,
                AudioManager,
                audioName,
                containerSpriteName,
                sliderName,
                sliderBackdropName,
                playPauseButtonName,
                playPauseHighlightButtonName,
                sliderNameHi,
                sliderBackdropNameHi,
                playButtonNameHi,
                pauseButtonNameHi,
                sliderNameGray,
                sliderBackdropNameGray,
                playButtonNameGray,
                pauseButtonNameGray,
                startLocation,
                timerInterval);
        }
    }
}
