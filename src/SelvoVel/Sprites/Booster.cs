using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// The helper character: its "Booster" graphic from the "MediaSetBooster" media, which walks
    /// on from the left, points, talks through the audio manager, zooms and leaves. Each action
    /// replaces the one before; Waiting is true until the current one is done.
    /// </summary>
    public class Booster : IBooster
    {
        private const string BoosterMediaSetName = "MediaSetBooster";
        private const string BoosterGraphicName = "Booster";
        private const int MoveMilliseconds = 1000;
        private const int ZoomMilliseconds = 500;
        private const double ZoomScale = 1.5;

        private readonly IAudioManager _audioManager;
        private readonly IFactory _factory;
        private IGraphic _graphic;
        private WaitEvent _action;

        public Booster(IMediaSetFactory mediaSetFactory, IStateManager stateManager, IRandomFactory randomFactory, IAudioManager audioManager, IFactory factory,
            IMediaElementLoaderFactory mediaElementLoaderFactory)
        {
            _audioManager = audioManager;
            _factory = factory;

            mediaSetFactory.LookupMedia(BoosterMediaSetName, 0).ContinueWith(task =>
            {
                MediaSet = task.Result;
                _graphic = _factory.GraphicFactory.Create(MediaSet, BoosterGraphicName);
                _graphic.ZIndex = 1000;
                _graphic.Location = new Point(-_graphic.Width, 300);
            });
        }

        public IMediaSet MediaSet { get; private set; }

        /// <summary>
        /// The booster's art loads through its graphic, so there are no loaders of its own.
        /// </summary>
        public IEnumerable<IMediaElementLoader> MediaElementLoaders
        {
            get { return Enumerable.Empty<IMediaElementLoader>(); }
        }

        public bool Waiting
        {
            get { return _action != null && !_action.IsFinished; }
        }

        public bool IsDownloaded
        {
            get { return _graphic != null && _graphic.IsDownloaded; }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public BoosterWaitEvent MoveToAndWait(double x, double y)
        {
            return Act(() => _graphic.MoveTo(new Point(x, y), MoveMilliseconds));
        }

        /// <summary>
        /// Goes to stand just left of the point.
        /// </summary>
        public BoosterWaitEvent PointAtAndWait(double x, double y)
        {
            return Act(() => _graphic.MoveTo(new Point(x - _graphic.Width, y), MoveMilliseconds));
        }

        public BoosterWaitEvent SayAndWait(AudioSequence audioSequence)
        {
            return Act(() => _audioManager.Play(audioSequence));
        }

        public BoosterWaitEvent ZoomToShowAndWait()
        {
            return Act(() => _graphic.ResizeToAroundCenter(_graphic.NaturalWidth * ZoomScale, _graphic.NaturalHeight * ZoomScale, ZoomMilliseconds));
        }

        public BoosterWaitEvent UnZoomAndWait()
        {
            return Act(() => _graphic.ResizeToAroundCenter(_graphic.NaturalWidth, _graphic.NaturalHeight, ZoomMilliseconds));
        }

        public BoosterWaitEvent ExitLeftAndWait()
        {
            return Act(() => _graphic.MoveTo(new Point(-_graphic.Width, _graphic.Y), MoveMilliseconds));
        }

        /// <summary>
        /// Starts the action once the booster is there; without its graphic nothing happens.
        /// </summary>
        private BoosterWaitEvent Act(System.Func<WaitEvent> action)
        {
            _action = _graphic != null ? action() : null;
            return new BoosterWaitEvent(this);
        }
    }
}
