/*
 * Builds one draggable answer button for an Activity: a sprite with highlight and dim variants, a
 * centred, word-wrapped caption attached to that sprite, a category clip played when the sprite is
 * pressed, and a feedback clip that is loaded but not played here. The sprite is highlighted while
 * its clip plays. It is unhighlighted when the clip stops. The constructor must run the setup
 * steps in a set order. Callers record ButtonPoint so that ReturnToStartPos can snap a dragged
 * sprite back there.
 */
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Enum;

namespace SelvoVel.MyKindOfArt
{
    public class VennButton
    {
        /// <summary>
        /// The caption box built in InitText is 243 by 62, which is 253 minus 5 on each side and 67
        /// minus the top padding of 5.
        /// </summary>
        public const int ButtonWidth = 253;
        public const int ButtonXPadding = 5;

        public const int ButtonHeight = 67;
        public const int ButtonTopPadding = 5;
        public const int ButtonBottomPadding = 12;

        public Activity Activity
        {
            get { return activity; }
            set { activity = value; }
        }
        private Activity activity;

        public IGraphic Graphic
        {
            get { return graphic; }
            set { graphic = value; }
        }
        private IGraphic graphic;

        public IText Text
        {
            get { return text; }
            set { text = value; }
        }
        private IText text;

        public IAudio Audio
        {
            get { return audio; }
            set { audio = value; }
        }
        private IAudio audio;

        public IAudio FeedBackAudio
        {
            get { return feedbackAudio; }
            set { feedbackAudio = value; }
        }
        private IAudio feedbackAudio;

        public ButtonLocation ButtonLoc
        {
            get { return buttonLocation; }
            set { buttonLocation = value; }
        }
        private ButtonLocation buttonLocation;

        public Point ButtonPoint
        {
            get { return buttonPoint; }
            set { buttonPoint = value; }
        }
        private Point buttonPoint;

        public bool HasBeenPlaced
        {
            get { return hasBeenPlaced; }
            set { hasBeenPlaced = value; }
        }
        private bool hasBeenPlaced;

        public bool IsClicked
        {
            get { return isClicked; }
            set { isClicked = value; }
        }
        private bool isClicked;

        /// <summary>
        /// Activity is assigned first because every Init step calls through it, and the graphic is
        /// built before the text because the text uses it as parent.
        /// </summary>
        public VennButton( Activity activity, string graphic, string text, string audio, string feedbackAudio, ButtonLocation location )
        {
            Activity = activity;

            InitGraphic( graphic );

            InitText( text );

            ButtonLoc = location;
           
            InitAudio( audio, feedbackAudio );

            HasBeenPlaced = false;
            IsClicked = false;

            
        }

        private void InitAudio( string audio, string feedbackAudio )
        {
            //Audio
            Audio = Activity.InitializeAudio( audio, AudioType.Category, AudioRequirement.Optional, true );
            // These handlers highlight the sprite for as long as the category clip plays, so
            // pressing it lights it up through the audio events.
            Audio.Started += AudioStarted;
            Audio.Stopped += AudioStopped;
            //Add feedbackAudio
            FeedBackAudio = Activity.InitializeAudio( feedbackAudio, AudioType.Feedback,
                AudioRequirement.Optional, true );
        }

        private void InitGraphic( string graphic )
        {
            //Graphic
            Graphic = Activity.InitializeGraphic( graphic, null, false, true );
            Graphic.ZIndex = 41;

            // The variants are looked up by suffixing the base name, so the asset set needs "Hi"
            // and "Dim" versions of the graphic.
            Graphic.HighlightSprite = Activity.InitializeGraphic( graphic + "Hi", Graphic, false, true );
            Graphic.GraySprite = Activity.InitializeGraphic( graphic + "Dim", Graphic, false, true );

            // Audio is read when the press happens, not when the handler is attached, so assigning
            // it later in InitAudio still works.
            Graphic.Pressed += ( sender, args ) => Activity.AudioManager.Play( Audio, false );
            Graphic.Dragging.IsEnabled = true;
        }

        private void InitText( string text )
        {
            Text = Activity.InitializeText( text, 243, 62, new Point( 0, 0 ), Graphic, 20, 0, 0, 0, true);

            Text.TextAlignment = Common.TextAlignment.Center;
            Text.VerticalContentAlignment = VerticalContentAlignment.Middle;
            Text.WordWrap = true;
            // One above the graphic's 41, so the caption sorts ahead of its button sprite.
            Text.ZIndex = 42;
        }
        

        /// <summary>
        /// This only restores a position if ButtonPoint was set beforehand, since the constructor
        /// never assigns it.
        /// </summary>
        public void ReturnToStartPos()
        {
            Graphic.Location = ButtonPoint;
        }

        void AudioStarted( object sender, AudioEventArgs args )
        {
            Graphic.Highlight();
        }

        void AudioStopped( object sender, AudioEventArgs args )
        {
            Graphic.Unhighlight();
        }
    }
}
