using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel;

namespace Assets.Source.Framework.RewardScreen
{
    /// <summary>
    /// The museum's exhibits, the reward games, shown in a row on the reward screen. Pressing an
    /// exhibit raises SelectionMade with its reward. Its art and audio come from the reward screen's
    /// media set ("MuseumExhibit_" and the reward's name, "MuseumMenu_ChooseAnExhibit").
    /// </summary>
    public class MuseumMenu : IDisposable
    {
        private static readonly RewardSelection[] Exhibits =
        {
            RewardSelection.AvatarCustomization,
            RewardSelection.JungleHabitat,
            RewardSelection.MazelCannon,
            RewardSelection.MazelCoaster
        };

        private const double ExhibitTop = 200;
        private const double ExhibitSpacing = 20;
        private const int ExhibitZIndex = 1000;

        private readonly IGraphicFactory _graphicFactory;
        private readonly IAudioFactory _audioFactory;
        private readonly IAudioManager _audioManager;
        private readonly IStateManager _stateManager;
        private readonly Dictionary<IGraphic, RewardSelection> _exhibits = new Dictionary<IGraphic, RewardSelection>();
        private IMediaSet _mediaSet;
        private IAudio _chooseAnExhibit;

        public MuseumMenu(IGraphicFactory graphicFactory, IAudioFactory audioFactory, IAudioManager audioManager, IStateManager stateManager, IMediaSetFactory mediaSetFactory)
        {
            _graphicFactory = graphicFactory;
            _audioFactory = audioFactory;
            _audioManager = audioManager;
            _stateManager = stateManager;
            mediaSetFactory.LookupMedia("RewardScreen", 0).ContinueWith(x => _mediaSet = x.Result, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// The sprite the exhibits are placed on while it is there. The reward screen disposes its
        /// background before it shows the museum, and the menu's museum button has none: the
        /// exhibits then stand on their own, above the activity as the reward screen was.
        /// </summary>
        public ISprite Parent { get; set; }

        public event EventHandler<RewardSelectionEventArgs> SelectionMade;

        public void InitializeGraphics()
        {
            foreach (var exhibit in Exhibits)
            {
                var onParent = Parent != null && !Parent.IsDisposed;
                var graphic = _graphicFactory.Create(_mediaSet, "MuseumExhibit_" + exhibit, onParent ? Parent : null);
                if (!onParent)
                {
                    graphic.ZIndex = ExhibitZIndex;
                }
                _stateManager.WaitFor(graphic.Download());
                graphic.ElementVisible = false;
                graphic.Pressed += ExhibitPressed;
                _exhibits.Add(graphic, exhibit);
            }
        }

        public void InitializeAudio()
        {
            _chooseAnExhibit = _audioFactory.Create(_mediaSet, "MuseumMenu_ChooseAnExhibit", AudioType.Dialog);
            _stateManager.WaitFor(_chooseAnExhibit.Download());
        }

        /// <summary>
        /// Lays the exhibits out side by side, shows them, lets them be pressed and asks the student
        /// to choose.
        /// </summary>
        public void Show()
        {
            double x = ExhibitSpacing;
            foreach (var graphic in _exhibits.Keys)
            {
                graphic.X = x;
                graphic.Y = ExhibitTop;
                graphic.ElementVisible = true;
                graphic.Enable();
                x += graphic.Width + ExhibitSpacing;
            }

            _stateManager.WaitFor(_audioManager.Play(_chooseAnExhibit));
        }

        private void ExhibitPressed(object sender, PressEventArgs e)
        {
            RewardSelection selection;
            var graphic = sender as IGraphic;
            if (graphic != null && _exhibits.TryGetValue(graphic, out selection))
            {
                SelectionMade.RaiseEvent(this, new RewardSelectionEventArgs(selection));
            }
        }

        public void Dispose()
        {
            foreach (var graphic in _exhibits.Keys)
            {
                graphic.Pressed -= ExhibitPressed;
                graphic.Dispose();
            }
            _exhibits.Clear();
        }
    }
}
