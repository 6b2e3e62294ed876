/*
 * Builds a clickable page hot spot from HotSpotData: the constructor stores its dependencies and
 * calls Init, which creates the graphic, its highlight and the audio, and wires the events.
 * Pressing the graphic plays the audio when the audio manager is idle, highlights the graphic and
 * the first page text containing the audio name, and unsubscribes from presses. When the audio
 * stops, the press handler is re-attached and all page text is unhighlighted. HotSpotBookItem
 * exposes a HotSpot through the BookItem surface, and HotSpotParams carries everything the
 * constructor reads.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class HotSpot : ComponentBase, IHotSpot
    {
        private readonly ILogger _logger;
        private readonly HotSpotData _hotSpotData;
        private readonly ISprite _parent;
        private readonly IMediaSet _mediaSet;
        private readonly IAudioFactory _audioFactory;
        private readonly IAudioManager _audioManager;
        private readonly IGraphicFactory _graphicFactory;
        /// <summary>
        /// Text boxes are visited in dictionary enumeration order, which decides which one counts
        /// as "first" when several match.
        /// </summary>
        private readonly Dictionary<int, ITextBox> _pageText;

		public HotSpot(HotSpotParams hotSpotParams)
			: base(hotSpotParams.GameObject)
        {
            _logger = hotSpotParams.Logger;
            _hotSpotData = hotSpotParams.HotSpotData;
            _parent = hotSpotParams.Parent;
            _mediaSet = hotSpotParams.MediaSet;
            _audioFactory = hotSpotParams.AudioFactory;
            _graphicFactory = hotSpotParams.GraphicFactory;
            _audioManager = hotSpotParams.AudioManager;
            _pageText = hotSpotParams.PageText;
            // Init must run after every field is assigned because it reads the data, media set and
            // factories; a missing graphic or audio name makes the constructor throw.
            Init();
        }

        public IGraphic Graphic { get; private set; }

        public IAudio Audio { get; private set; }

        public void Init()
        {
            // The graphic name is checked before anything is created, but the audio name is only
            // checked after the graphic exists, so that failure leaves a created graphic with no
            // handlers attached.
            if (String.IsNullOrEmpty(_hotSpotData.GraphicName))
            {
                throw new Exception("GraphicName is required for Hot Spots");
            }

            Graphic = _graphicFactory.Create(_mediaSet, _hotSpotData.GraphicName, _parent, true);
            Graphic.PassthroughEvents = true;
            // With no highlight graphic name a yellow tint is used; otherwise a separate sprite is
            // created as a child of the graphic.
            Graphic.Effect = new PageEffect();
			//set default obj and text highlight effect
			if(string.IsNullOrEmpty(_hotSpotData.GraphicHighlightName))
				Graphic.HighlightEffect = new TintEffect {TintColor = Colors.Yellow};
			else
                Graphic.HighlightSprite = _graphicFactory.Create(_mediaSet, _hotSpotData.GraphicHighlightName,Graphic,false); //legacy highlight sprites
            if (String.IsNullOrEmpty(_hotSpotData.AudioName))
            {
                throw new Exception("AudioName is required for Hot Spots");
            }
            Audio = _audioFactory.Create(_mediaSet, _hotSpotData.AudioName, AudioType.HotSpot, AudioRequirement.Optional);
            // Pressed and Stopped form a cycle: the press handler removes itself while audio plays
            // and AudioStopped adds it back, so presses cannot restart the clip mid-play.
            Graphic.Pressed += GraphicPressed;
            Audio.Stopped += AudioStopped;
            Graphic.Location = _hotSpotData.Location;
        }

		private void AudioStopped(object sender, AudioEventArgs e)
        {
            Graphic.Unhighlight();
            // Re-enables presses now that playback has ended.
            Graphic.Pressed += GraphicPressed;

			//unhighlight all text boxes
			foreach (var textBox in _pageText)
				textBox.Value.UnHighlightAllText();
        }

		private void GraphicPressed(object sender, PressEventArgs e)
        {
            // Presses are ignored while the audio manager reports unfinished playback, including
            // audio started elsewhere.
            if ( false == _audioManager.IsFinished)
                return;
            Graphic.Pressed -= GraphicPressed;

			//highlight the first text box that contains the audio name
			foreach (var textBox in _pageText)
			{
				// Contains is a case-sensitive ordinal match, so the audio name must appear in the
				// text with identical casing.
				var subtext = textBox.Value.GetText().GetText();
				if (! subtext.Contains(Audio.AudioName) )
					continue;
				
				textBox.Value.HighlightPhrase(Audio.AudioName,1,true);
				// Stops at the first match, so at most one text box is highlighted per press.
				break;
			}
          
			Graphic.Highlight();
            _audioManager.Play(Audio,false);
        }



        /// <summary>
        /// Handlers are detached first so no event can reach a disposed graphic or audio;
        /// afterwards Graphic is null and the forwarding properties below would throw.
        /// </summary>
        public override void Dispose()
        {
            Graphic.Pressed -= GraphicPressed;
            Audio.Stopped -= AudioStopped;
            if (Graphic.HighlightSprite != null)
            {
                Graphic.HighlightSprite.Dispose();
            }
            Audio.Dispose();
            Graphic.Dispose();
            Graphic = null;
            Audio = null;
            base.Dispose();
        }

        public void DownloadMedia()
        {
            Graphic.Download();
            Audio.Download();
        }

        public bool IsDownloaded
        {
            get
            {
                // A tint-only highlight has no sprite and so never blocks this; a highlight sprite
                // must itself be downloaded.
                return (Graphic.IsDownloaded && Audio.IsDownloaded && (Graphic.HighlightSprite == null || (Graphic.HighlightSprite as IGraphic).IsDownloaded));
            }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }


        public IMediaElementLoader MediaElementLoader
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// X, Y, ZIndex, Location, Visible, Width and Height all read and write the graphic
        /// directly, so the hot spot has no position or size of its own.
        /// </summary>
        public double X
        {
            get { return Graphic.X; }
            set { Graphic.X = value; }
        }

        public double Y
        {
            get { return Graphic.Y; }
            set { Graphic.Y = value; }
        }

        public int ZIndex
        {
            get { return Graphic.ZIndex; }
            set { Graphic.ZIndex = value; }
        }

        public Point Location
        {
            get { return Graphic.Location; }
            set { Graphic.Location = value; }
        }

        public bool Visible
        {
            get { return Graphic.Visible; }
            set { Graphic.Visible = value; }
        }

        public double Width
        {
            get { return Graphic.Width; }
            set { Graphic.Width = value; }
        }

        public double Height
        {
            get { return Graphic.Height; }
            set { Graphic.Height = value; }
        }

        public void Enable()
        {
            Graphic.Enable();
        }

        public void Disable()
        {
            Graphic.Disable();
        }
    }

    /// <summary>
    /// Lets a HotSpot sit among other book items by passing its graphic to the base and forwarding
    /// location, visibility and z-order to the hot spot.
    /// </summary>
    class HotSpotBookItem : BookItem
    {
        private readonly HotSpot _hotSpot;
        // ReSharper disable once SuggestBaseTypeForParameter
		public HotSpotBookItem(HotSpot hs) : base(hs.Graphic, true)
        {
            _hotSpot = hs;

        }

        /// <summary>
        /// Reads the hot spot's Graphic each time, so it becomes null once the hot spot is
        /// disposed.
        /// </summary>
        public ISprite Item
        {
            get { return _hotSpot.Graphic; }
        }

        public Point Location
        {
            get
            {
                return _hotSpot.Location;
            }
            set
            {
                _hotSpot.Location = value;
            }
        }

        public bool Visible
        {
            get
            {
                return _hotSpot.Visible;
            }
            set {
                _hotSpot.Visible = value;
            }
        }

        public bool IsInteractive
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the current location rather than a stored starting point, so it follows any
        /// later moves.
        /// </summary>
        public Point InitialElementLocation
        {
            get { return _hotSpot.Location; }
        }

        public int ZIndex {
            get { return _hotSpot.ZIndex; }
            set { _hotSpot.ZIndex = value;}
        }

        public void Enable()
        {
            Item.Enable();
        }

        public void Disable()
        {
            Item.Disable();
        }

        public override void Scale(double scalar)
        {
            
        }

        public override List<WaitEvent> ScaleTo( double scalar, int milliseconds, EaseType easeType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposes only the graphic; the hot spot's audio and its event subscriptions are left to
        /// HotSpot.Dispose.
        /// </summary>
        public override void Dispose()
        {
            Item.Dispose();
        }
    }

    /// <summary>
    /// Parameter bundle read once by the HotSpot constructor; the hot spot stores references to
    /// these objects rather than copies.
    /// </summary>
    public class HotSpotParams
    {
        public GameObjectBase GameObject { get; set; }
        public ILogger Logger { get; set; }
        public HotSpotData HotSpotData { get; set; }
        public IMediaSet MediaSet { get; set; }
        public IAudioFactory AudioFactory { get; set; }
        public IAudioManager AudioManager { get; set; }
        public IGraphicFactory GraphicFactory { get; set; }
		public string DefaultAudioPrefix { get; set; }
        public ISprite Parent { get; set; }
		public Dictionary<int, ITextBox> PageText { get; set; }
    }
}
