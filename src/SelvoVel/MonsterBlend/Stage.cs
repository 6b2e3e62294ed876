/*
 * Builds one stage of the blend game from a media set, with asset names made from the stage
 * number. The constructor creates the background, cloud, plate, three draggable word icons, one
 * rock per sound, two invisible hit rectangles and all stage audio, and gives the icons shuffled
 * start spots. IsDownloaded reports readiness across all of these, and Download wraps the stage in
 * a DownloadWaitEvent. PlaceOnScreen or PlaceOffScreen sets the background and lays out the rocks,
 * after which GetMonsterJumpPoint can read rock positions. MoveOnScreen and MoveOffScreen animate
 * the background.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.MonsterBlend
{

    public class Stage : IDownloadable, IDisposable
    {

        public IGraphic Background { get; private set; }
        public IGraphic Cloud { get; private set; }
        public IGraphic Plate { get; private set; }
        public IGraphic[] Rocks { get; private set; }
        public IGraphic TargetIcon { get; private set; }
        public IGraphic DistractorIcon1 { get; private set; }
        public IGraphic DistractorIcon2 { get; private set; }

        public IRectangleSprite RightSideClickZone { get; private set; }
        public IRectangleSprite PlateDropArea { get; private set; }

        public List<IAudio> PhonemeAudios { get; private set; }
        public IAudio TargetAudio { get; private set; }
        public IAudio TargetStretchAudio { get; private set; }
        public IAudio DistractorAudio1 { get; private set; }
        public IAudio DistractorAudio2 { get; private set; }

        public IAudio IntroTargetWordAudio { get; private set; }
        public IAudio IntroDistractorWord1Audio { get; private set; }
        public IAudio IntroDistractorWord2Audio { get; private set; }

        public IAudio IntroTargetWordAudioPrefix { get; private set; }
        public IAudio IntroDistractorWord1AudioPrefix { get; private set; }
        public IAudio IntroDistractorWord2AudioPrefix { get; private set; }

        public IAudio Say { get; private set; }

        public int StageNumber { get; private set; }


        /// <summary>
        /// Rocks are spread evenly across this band. With 3 rocks the step is 650 / 4, so the first
        /// rock is centred at 75 plus one step and its top sits at y 406.
        /// </summary>
        private readonly Rect _waterRect = new Rect(75, 406, 650, 194);

        private readonly Point _cloudLoc = new Point(30, 8);
        private readonly Point _plateLoc = new Point(668, 398);
        /// <summary>
        /// After shuffling, entry 0 goes to the target icon and entries 1 and 2 go to the
        /// distractors.
        /// </summary>
        private readonly List<Point> _iconsLocation = new List<Point>
        {
            new Point(800,0),
            new Point(800,0),
            new Point(800,0)
        };

        /// <summary>
        /// These hold the start spots chosen at construction and are kept apart from the icons'
        /// Location, which dragging can change.
        /// </summary>
        public readonly Point TargetIconLocation;
        public readonly Point Distractor1IconLocation;
        public readonly Point Distractor2IconLocation;

        /// <summary>
        /// numberOfSounds sets both the rock count and the phoneme audio count. For stage 2 the
        /// names include "Background2", "TargetIcon2_hi" and "DistractorIcon2.1". Every highlight
        /// sprite is created with its own graphic as parent.
        /// </summary>
        public Stage(IGraphicFactory graphicFactory, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IRandomFactory randomFactory, IMediaSet mediaSet, int numberOfSounds, int stageNumber)
        {
            StageNumber = stageNumber;

            Background = graphicFactory.Create(mediaSet, "Background" + stageNumber);

            Cloud = graphicFactory.Create(mediaSet, "Cloud", Background);
            {
                Cloud.HighlightSprite = graphicFactory.Create(mediaSet, "Cloud_hi", Cloud);

            }

            TargetIcon = graphicFactory.Create(mediaSet, "TargetIcon" + stageNumber, Background);
            {
                TargetIcon.HighlightSprite = graphicFactory.Create(mediaSet, "TargetIcon" + stageNumber + "_hi", TargetIcon);
                TargetIcon.Dragging.IsEnabled = true; 
            }
            DistractorIcon1 = graphicFactory.Create(mediaSet, "DistractorIcon" + stageNumber + ".1", Background);
            {
                DistractorIcon1.HighlightSprite = graphicFactory.Create(mediaSet, "DistractorIcon" + stageNumber + ".1_hi", DistractorIcon1);
                DistractorIcon1.Dragging.IsEnabled = true;
            }
            DistractorIcon2 = graphicFactory.Create(mediaSet, "DistractorIcon" + stageNumber + ".2", Background);
            {
                DistractorIcon2.HighlightSprite = graphicFactory.Create(mediaSet, "DistractorIcon" + stageNumber + ".2_hi", DistractorIcon2);
                DistractorIcon2.Dragging.IsEnabled = true;
            }
            Plate = graphicFactory.Create(mediaSet, "Plate", Background);
            {
                Plate.HighlightSprite = graphicFactory.Create(mediaSet, "Plate_hi", Plate);

            }

            // Rock names run from "rock1" to "rockN" and do not include the stage number.
            Rocks = new IGraphic[numberOfSounds];
            for (var i = 0; i < numberOfSounds; i++)
            {
                Rocks[i] = graphicFactory.Create(mediaSet, "rock" + (i + 1), Background);
                {
                    Rocks[i].HighlightSprite = graphicFactory.Create(mediaSet, "rock" + (i + 1) + "_hi", Rocks[i]);
                }
            }

            // Alpha 0 makes these rectangles invisible hit areas: one for the right side and one
            // for dropping onto the plate.
            RightSideClickZone = rectangleFactory.Create(new Rect(640, 250, 160, 330), Background);
            RightSideClickZone.SetColor(new Color(255, 255, 255, 0));

            PlateDropArea = rectangleFactory.Create(new Rect(170, 350, 630, 330), Background);
            PlateDropArea.SetColor(new Color(255, 255, 255, 0));

            Cloud.Location = _cloudLoc;
            Plate.Location = _plateLoc;
            // The shuffle has to run before the three icon assignments below, because they read
            // the list by index.
            _iconsLocation.Shuffle(randomFactory);

            TargetIcon.Location = _iconsLocation[0];
            TargetIconLocation = _iconsLocation[0];

            DistractorIcon1.Location = _iconsLocation[1];
            Distractor1IconLocation = _iconsLocation[1];

            DistractorIcon2.Location = _iconsLocation[2];
            Distractor2IconLocation = _iconsLocation[2];

            PhonemeAudios = new List<IAudio>();
            for (var i = 0; i < numberOfSounds; i++)
            {
                // Phoneme names count from 1. For stage 3 with 4 sounds they are
                // "TargetPhoneme3.1" to "TargetPhoneme3.4", and list index i holds sound i + 1.
                PhonemeAudios.Add(audioFactory.Create(mediaSet, "TargetPhoneme" + stageNumber + "." + (i + 1), AudioType.Content, AudioRequirement.Required));
            }

            TargetAudio = audioFactory.Create(mediaSet, "TargetWord" + stageNumber, AudioType.Content, AudioRequirement.Required);
            TargetStretchAudio = audioFactory.Create(mediaSet, "TargetWordStretch" + stageNumber, AudioType.Content, AudioRequirement.Required);
            DistractorAudio1 = audioFactory.Create(mediaSet, "DistractorWord" + stageNumber + ".1", AudioType.Content, AudioRequirement.Required);
            DistractorAudio2 = audioFactory.Create(mediaSet, "DistractorWord" + stageNumber + ".2", AudioType.Content, AudioRequirement.Required);


            // Intro word 1 is the target and words 2 and 3 are the distractors. Each word has a
            // matching "_prefix" clip of instruction type.
            IntroTargetWordAudio = audioFactory.Create(mediaSet, "Group" + stageNumber + "Word" + 1, AudioType.Content, AudioRequirement.Required);
            IntroTargetWordAudioPrefix = audioFactory.Create(mediaSet, "Group" + stageNumber + "Word" + 1 + "_prefix", AudioType.Instruction, AudioRequirement.Required);
            IntroDistractorWord1Audio = audioFactory.Create(mediaSet, "Group" + stageNumber + "Word" + 2, AudioType.Content, AudioRequirement.Required);
            IntroDistractorWord1AudioPrefix = audioFactory.Create(mediaSet, "Group" + stageNumber + "Word" + 2 + "_prefix", AudioType.Instruction, AudioRequirement.Required);
            IntroDistractorWord2Audio = audioFactory.Create(mediaSet, "Group" + stageNumber + "Word" + 3, AudioType.Content, AudioRequirement.Required);
            IntroDistractorWord2AudioPrefix = audioFactory.Create(mediaSet, "Group" + stageNumber + "Word" + 3 + "_prefix", AudioType.Instruction, AudioRequirement.Required);

            Say = audioFactory.Create(mediaSet, "Instruct14", AudioType.Instruction, AudioRequirement.Required);
        }

        /// <summary>
        /// Only the three word icons are switched. The cloud, plate and rocks are left as they are.
        /// </summary>
        public void EnableIcons()
        {
            TargetIcon.Enable();
            DistractorIcon1.Enable();
            DistractorIcon2.Enable();
        }

        public void DisableIcons()
        {
            TargetIcon.Disable();
            DistractorIcon1.Disable();
            DistractorIcon2.Disable();
        }

        /// <summary>
        /// The target icon stays visible, so only the two wrong choices fade. The default fade is
        /// 750 ms.
        /// </summary>
        public void FadeOutDistractorIcons(int ms = 750)
        {
            DistractorIcon1.FadeOut(ms);
            DistractorIcon2.FadeOut(ms);
        }

        public bool IsDownloaded
        {
            get
            {
                // The graphics and highlights checked here, plus the fixed audio, must all be
                // downloaded. The loops below then AND in every rock, its highlight, and every
                // phoneme clip.
                var returnValue = Background.IsDownloaded
                    && Cloud.IsDownloaded
                    && Plate.IsDownloaded

                    && Plate.HighlightSprite.IsDownloaded
                    && Cloud.HighlightSprite.IsDownloaded

                    && TargetIcon.IsDownloaded
                    && TargetIcon.HighlightSprite.IsDownloaded
                    && DistractorIcon1.IsDownloaded
                    && DistractorIcon1.HighlightSprite.IsDownloaded
                    && DistractorIcon2.IsDownloaded
                    && DistractorIcon2.HighlightSprite.IsDownloaded

                    && TargetAudio.IsDownloaded
                    && TargetStretchAudio.IsDownloaded
                    && DistractorAudio1.IsDownloaded
                    && DistractorAudio2.IsDownloaded

                    && IntroTargetWordAudio.IsDownloaded
                    && IntroTargetWordAudioPrefix.IsDownloaded
                    && IntroDistractorWord1Audio.IsDownloaded
                    && IntroDistractorWord1AudioPrefix.IsDownloaded
                    && IntroDistractorWord2Audio.IsDownloaded
                    && IntroDistractorWord2AudioPrefix.IsDownloaded

                    && Say.IsDownloaded;

                for (var i = 0; i < Rocks.Length; i++)
                {
                    returnValue &= Rocks[i].IsDownloaded;
                    returnValue &= Rocks[i].HighlightSprite.IsDownloaded;
                }

                for (var i = 0; i < PhonemeAudios.Count; i++)
                {
                    returnValue &= PhonemeAudios[i].IsDownloaded;
                }

                return returnValue;
            }
        }
        /// <summary>
        /// The count is one start point, one point per rock and one final point, so 3 rocks give 5
        /// points.
        /// </summary>
        public int NumberOfJumpPoints { get { return Rocks.Length + 2; } }
        /// <summary>
        /// 0 maps to a fixed start at (-63, 196) and 1 to N map to rock N shifted by (-80, -180). N
        /// + 1 maps to (573, 180), and larger values map to the offscreen location. With 3 rocks,
        /// number 2 reads Rocks[1] and 4 returns (573, 180).
        /// </summary>
        public Point GetMonsterJumpPoint(int number)
        {
            if (number == 0)
            {
                return new Point(-63, 196);
            }
            // Rock locations are set by ResizeAndPlaceSprites, so a placement call must come first
            // for these points to match the layout.
            if (Rocks.Length >= number)
            {
                return Rocks[number - 1].Location - new Point(80, 180);
            }
            if (Rocks.Length + 1 == number)
            {
                return new Point(573, 180);
            }

            return SpriteConstants.OffscreenLocation;
        }

        /// <summary>
        /// Placement jumps the background without animation and then redoes the layout of the sized
        /// and positioned children.
        /// </summary>
        public void PlaceOnScreen()
        {
            Background.Location = new Point(0, 0);
            ResizeAndPlaceSprites();
        }

        /// <summary>
        /// The stage is parked one screen width to the right, while MoveOffScreen slides it to -800
        /// on the left. A stage therefore enters from the right and leaves to the left.
        /// </summary>
        public void PlaceOffScreen()
        {
            Background.Location = new Point(800, 0);
            ResizeAndPlaceSprites();
        }

        /// <summary>
        /// The cloud highlight is larger than the cloud and set 50 left and 30 up from the cloud's
        /// spot. The plate and its highlight share one size.
        /// </summary>
        private void ResizeAndPlaceSprites()
        {
            Cloud.Width = 750;
            Cloud.Height = 430;
            Cloud.HighlightSprite.Width = 780;
            Cloud.HighlightSprite.Height = 480;
            Cloud.HighlightSprite.Location = new Point(_cloudLoc.X - 50, _cloudLoc.Y - 30);

            Plate.Width = Plate.HighlightSprite.Width = 133;
            Plate.Height = Plate.HighlightSprite.Height = 79;

            for (var i = 0; i < Rocks.Length; i++)
            {
                // Subtracting half the rock's width centres each rock on its step. For example,
                // rock i sits at waterX + step * (i + 1) - width / 2.
                Rocks[i].Location = new Point(_waterRect.X + (_waterRect.Width / (Rocks.Length + 1)) * (i + 1) - (Rocks[i].Width / 2), _waterRect.Y);
                Rocks[i].HighlightSprite.Location = new Point(0, 0);
            }
        }


        /// <summary>
        /// Callers get a WaitEvent so they can wait for the slide to finish.
        /// </summary>
        public WaitEvent MoveOnScreen(int milliseconds)
        {
            return Background.MoveTo(new Point(0, 0), milliseconds);
        }

        public WaitEvent MoveOffScreen(int milliseconds)
        {
            return Background.MoveTo(new Point(-800, 0), milliseconds);
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        #region IDisposable
        public IMediaElementLoader MediaElementLoader
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Each highlight is disposed before the graphic that owns it, and Background is disposed
        /// last.
        /// </summary>
        public void Dispose()
        {
            Cloud.HighlightSprite.Dispose();
            Cloud.Dispose();
            Plate.HighlightSprite.Dispose();
            Plate.Dispose();
            for (var i = 0; i < Rocks.Length; i++)
            {
                Rocks[i].HighlightSprite.Dispose();
                Rocks[i].Dispose();
            }

            Background.Dispose();
        }
        #endregion

    }
}
