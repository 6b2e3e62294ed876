/*
 * Runs a coloring activity in which the child picks a picture from a scrolling column of
 * thumbnails, mixes a brush color with three sliders or eleven preset swatches, and scribbles on
 * the full-size picture. State 1 creates every graphic and audio in interaction 0, lays them out
 * in 1 and wires handlers in 2. Then, only when ShouldPlayTutorial is true, it plays a scripted
 * demo that moves a crayon cursor, forces strokes and presses the controls itself, and afterwards
 * moves to state 2. State 2 starts the music, a three-minute drawing timer and the idle timeout.
 * The shared _playing flag gates the arrow, swatch, thumbnail, eraser and picture handlers, and
 * the slider X positions hold the brush color, turned into channels by ConvertSliderPositionToRGB
 * and pushed out by ColorUpdate.
 */
using Lanvania;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.ArtWithAPurpose {
    [ProductFeature(ValneRex.Enum.Product.Full)]
    [ActivityVisibility(ReleaseLevel.GammaIntegrationTesting, ReleaseVisibility.Internal)]
    public class ArtWithAPurpose : Activity {
        /// <summary>
        /// Z-order given to whichever full image is on screen; every switch of image sets it again,
        /// and the tutorial cursor uses 1000 so it stays above.
        /// </summary>
        private const int IMAGE_ZINDEX = -1;
        /// <summary>
        /// Left end of each slider track; ConvertSliderPositionToRGB maps this X to channel value
        /// 0.
        /// </summary>
        private const double SLIDER_MIN = 305d;
        /// <summary>
        /// Right end of each slider track, 140 pixels from SLIDER_MIN; maps to channel value 255.
        /// The drag rectangles and the conversion both hard-code that 140, so moving either end
        /// means changing them too.
        /// </summary>
        private const double SLIDER_MAX = 445d;

        private readonly Point FULL_IMAGE_POS = new Point(88, 58);
        /// <summary>
        /// Only three on-screen slots exist for the thumbnail column; a thumbnail whose
        /// Vars["Position"] is 3 or more is moved offscreen by the arrow handlers.
        /// </summary>
        private readonly Point[] THUMBNAILS_POS = new Point[] {
            new Point(600, 98),
            new Point(600, 212),
            new Point(600, 332),
        };

        /// <summary>
        /// Drawable pictures, created index-aligned with _thumbnails; ThumbnailChanged later finds
        /// an image by matching MediaName rather than by index. With the tutorial, index 0 is the
        /// tutorial picture until interaction 31 removes it.
        /// </summary>
        protected List<IDrawableGraphic> _fullImages;
        /// <summary>
        /// The image currently placed, enabled and drawn on; a switch disables the previous one and
        /// moves it offscreen.
        /// </summary>
        private IDrawableGraphic _currentImage;
        protected IDrawableGraphic CurrentImage {
            get {
                return _currentImage;
            }
        }

        /// <summary>
        /// Each thumbnail carries Vars["Audio"], the description played on press, and
        /// Vars["Position"], its slot in the scrolling column.
        /// </summary>
        protected List<IGraphic> _thumbnails;

        private IGraphic _arrowDown;
        private IGraphic _arrowUp;
        private IGraphic _background;
        private IGraphic _crayonCursor;
        private IGraphic _crayonCursorOverlay;
        private IGraphic _eraser;

        private IGraphic _sliderBlue;
        private IGraphic _sliderGreen;
        private IGraphic _sliderRed;

        private IGraphic _swatchBlack;
        private IGraphic _swatchBlue;
        private IGraphic _swatchBrown;
        private IGraphic _swatchGray;
        private IGraphic _swatchGreen;
        private IGraphic _swatchOrange;
        private IGraphic _swatchPink;
        private IGraphic _swatchPurple;
        private IGraphic _swatchRed;
        private IGraphic _swatchWhite;
        private IGraphic _swatchYellow;


        protected IGraphic SwatchYellow {
            get {
                return _swatchYellow;
            }
        }

        protected IGraphic SwatchWhite {
            get {
                return _swatchWhite;
            }
        }

        protected IGraphic SwatchRed {
            get {
                return _swatchRed;
            }
        }

        protected IGraphic SwatchPurple {
            get {
                return _swatchPurple;
            }
        }

        protected IGraphic SwatchPink {
            get {
                return _swatchPink;
            }
        }

        protected IGraphic SwatchOrange {
            get {
                return _swatchOrange;
            }
        }

        protected IGraphic SwatchGreen {
            get {
                return _swatchGreen;
            }
        }

        protected IGraphic SwatchGray {
            get {
                return _swatchGray;
            }
        }

        protected IGraphic SwatchBrown {
            get {
                return _swatchBrown;
            }
        }

        protected IGraphic SwatchBlue {
            get {
                return _swatchBlue;
            }
        }

        protected IGraphic SwatchBlack {
            get {
                return _swatchBlack;
            }
        }

        protected IGraphic SliderRed {
            get {
                return _sliderRed;
            }
        }

        protected IGraphic SliderGreen {
            get {
                return _sliderGreen;
            }
        }

        protected IGraphic SliderBlue {
            get {
                return _sliderBlue;
            }
        }

        protected IGraphic Eraser {
            get {
                return _eraser;
            }
        }

        protected IGraphic ArrowUpGraphic {
            get {
                return _arrowUp;
            }
        }

        protected IGraphic ArrowDownGraphic {
            get {
                return _arrowDown;
            }
        }

        protected List<IGraphic> Thumbnails {
            get {
                return _thumbnails;
            }
        }

        /// <summary>
        /// Five description clips are loaded for every data set; interaction 4 of State 1 assigns
        /// them to thumbnails by index, shifted by one when the tutorial thumbnail comes first.
        /// </summary>
        protected List<IAudio> _thumbnailAudios;

        private IAudio _music;
        protected IAudio _instruct1;
        protected IAudio _instruct2;
        protected IAudio _instruct3;
        protected IAudio _instruct4;
        protected IAudio _instruct5;
        /// <summary>
        /// Instruction 6 is wrapped in a sequence of one clip, unlike the other instructions.
        /// </summary>
        protected AudioSequence _instruct6;
        protected IAudio _instruct7;
        protected IAudio _instruct8;
        protected IAudio _instruct9;
        protected IAudio _instruct10;
        protected IAudio _black;
        protected IAudio _blue;
        protected IAudio _brown;
        protected IAudio _gray;
        protected IAudio _green;
        protected IAudio _orange;
        protected IAudio _pink;
        protected IAudio _purple;
        protected IAudio _red;
        protected IAudio _white;
        protected IAudio _yellow;
        private IAudio _sliderSfx;
        private IAudio _picSelectionSfx;
        private IAudio _scribbleSfx;
        private IAudio _eraseSfx;
        private IAudio _arrowSfx;

        /// <summary>
        /// Preview rectangle showing the mixed color; during the tutorial its color is also copied
        /// into the crayon cursor's fill.
        /// </summary>
        private IRectangleSprite _colorSwatchRect;
        /// <summary>
        /// Counts finished presses on a full image while _playing is true; PlayWantColorMoreAudio
        /// compares it with 5.
        /// </summary>
        protected int _clicks;

        /// <summary>
        /// Same bounds as SLIDER_MIN and SLIDER_MAX, exposed as float.
        /// </summary>
        protected float SliderMin {
            get {
                return 305;
            }
        }
        protected float SliderMax {
            get {
                return 445;
            }
        }

        /// <summary>
        /// Three-minute limit on drawing, created in State 2; ActivityComplete runs when it
        /// elapses.
        /// </summary>
        private IActivityTimer _allowedDrawTimer;
        /// <summary>
        /// Created each time Instruct9_nar starts, to highlight the Forward button 5.2 seconds
        /// later.
        /// </summary>
        private IActivityTimer _letsGoTimer;

        /// <summary>
        /// The gated handlers do nothing while this is false. It is set true at tutorial
        /// interaction 5 and at State 2 start, and false during the tutorial wrap-up at 38 and in
        /// ActivityComplete.
        /// </summary>
        private bool _playing;
        /// <summary>
        /// Makes the want-more-color prompt fire once only.
        /// </summary>
        protected bool _firstTimeFiveClicks;

        public ArtWithAPurpose(ActivityDependencies dependencies) : base(dependencies) {
        }

        [State(1)]
        public void State1_InitializationAndTutorial() {
            // Under WaitInteractions.None a wait started by an earlier interaction is in progress,
            // and WaitInteraction tells which one, so the demo's scripted drawing and slider
            // movement stay in step with the cursor's motion.
            switch (StateManager.Interaction) {
                case WaitInteractions.None:
                    {
                        switch (StateManager.WaitInteraction) {
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                            case 21:
                            case 22:
                            case 23:
                            case 24:
                            case 25:
                                // Draws at the cursor's position in image coordinates: with the
                                // image at (88, 58) and the cursor at (400, 200), the stroke point
                                // is (312, 142).
                                _currentImage.ForceDraw(new Point((_crayonCursor.X - _currentImage.X) , _crayonCursor.Y - _currentImage.Y ));
                                break;
                            case 19:
                                // While interaction 19 moves the cursor right, the green slider
                                // follows it and the brush color is refreshed, so the demo looks
                                // like a real drag.
                                TutorialSliderUpdate(_sliderGreen);
                                SlidersToColors();
                                ColorUpdate();
                                break;
                        }
                        break;
                    }
                case 0:
                    {
                        // Interaction 0 only creates objects; nothing is positioned yet. The
                        // preview starts mid-gray, matching the 128, 128, 128 that sliders at X
                        // 375 produce in interaction 2.
                        _colorSwatchRect = InitializeRectangleSprite();

                        _colorSwatchRect.Width = 90;
                        _colorSwatchRect.Height = 100;

                        _colorSwatchRect.SetColor(new QuaviTix.Color(128, 128, 128, 255));

                        _thumbnails = new List<IGraphic>();
                        _fullImages = new List<IDrawableGraphic>();
                        _thumbnailAudios = new List<IAudio>();

                        // The tutorial image is added first so it sits at index 0 of both lists,
                        // ahead of the data-set images.
                        if (ShouldPlayTutorial()) {
                            _fullImages.Add(InitializeDrawableGraphic("Image_tutorial_1", addToList: true));
                            _thumbnails.Add(InitializeGraphic("Image_tutorial_1"));
                        }
                        
                        PopulateImageLists();

                        _background = InitializeGraphic("background");
                        _arrowDown = InitializeGraphic("arrow_down");
                        _arrowUp = InitializeGraphic("arrow_up");
                        _crayonCursor = InitializeGraphic("crayon_cursor");
                        // The cursor starts filled near-white; tutorial interactions 9 and 20
                        // refill it with the current mix.
                        _crayonCursor.Effect = new FillEffect { FillColor = Colors.WhiteSmoke };
                        _crayonCursorOverlay = InitializeGraphic("crayon_cursor_overlay", _crayonCursor);
                        _eraser = InitializeGraphic("eraser");
                        _eraser.HighlightEffect = new GlowEffect { GlowAmount = .025f };
                        _sliderBlue = InitializeGraphic("slider_blue");
                        _sliderGreen = InitializeGraphic("slider_green");
                        _sliderRed = InitializeGraphic("slider_red");
                        _swatchBlack = InitializeGraphic("swatch_black");
                        _swatchBlue = InitializeGraphic("swatch_blue");
                        _swatchBrown = InitializeGraphic("swatch_brown");
                        _swatchGray = InitializeGraphic("swatch_gray");
                        _swatchGreen = InitializeGraphic("swatch_green");
                        _swatchOrange = InitializeGraphic("swatch_orange");
                        _swatchPink = InitializeGraphic("swatch_pink");
                        _swatchPurple = InitializeGraphic("swatch_purple");
                        _swatchRed = InitializeGraphic("swatch_red");
                        _swatchWhite = InitializeGraphic("swatch_white");
                        _swatchYellow = InitializeGraphic("swatch_yellow");

                        _music = InitializeAudio("art_area_theme_loop");

                        // Virtual so a subclass can swap the narration and color clips; it has to
                        // set every audio field that States 1 and 2 play.
                        State1InitializeAudios();

                        _sliderSfx = InitializeAudio("Art_purpose_slidder_sfx");
                        _picSelectionSfx = InitializeAudio("Art_purpose_pic_selection_sfx");
                        _scribbleSfx = InitializeAudio("Art_purpose_scribble_sfx");
                        _eraseSfx = InitializeAudio("Art_purpose_erase_sfx");
                        _arrowSfx = InitializeAudio("Art_purpose_arrows_sfx");
                        break;
                    }
                case 1:
                    {
                        _background.Location = new Point();
                        _arrowDown.Location = new Point(635, 440);
                        _arrowUp.Location = new Point(635, 35);
                        // Shrinks the eraser to 53% before placing it.
                        _eraser.Resize(_eraser.Width * .53f, _eraser.Height * .53f);
                        _eraser.Location = new Point(740, 470);
                        _sliderBlue.Location = new Point(375, 547);
                        // Limits dragging to a 140-pixel track starting at SLIDER_MIN, so a
                        // dragged X stays within 305 to 445 and its channel within 0 to 255. The
                        // sliders start at X 375, channel 128.
                        _sliderBlue.Dragging.Rect = new Rect(SLIDER_MIN, _sliderBlue.Location.Y, 140, 0);
                        _sliderBlue.Dragging.IsEnabled = true;
                        _sliderGreen.Location = new Point(375, 510);
                        _sliderGreen.Dragging.Rect = new Rect(SLIDER_MIN, _sliderGreen.Location.Y, 140, 0);
                        _sliderGreen.Dragging.IsEnabled = true;
                        _sliderRed.Location = new Point(375, 471);
                        _sliderRed.Dragging.Rect = new Rect(SLIDER_MIN, _sliderRed.Location.Y, 140, 0);
                        _sliderRed.Dragging.IsEnabled = true;
                        _swatchBlack.Location = new Point(234, 546);
                        _swatchBlue.Location = new Point(145, 505);
                        _swatchBrown.Location = new Point(57, 546);
                        _swatchGray.Location = new Point(176, 546);
                        _swatchGreen.Location = new Point(88, 505);
                        _swatchOrange.Location = new Point(175, 466);
                        _swatchPink.Location = new Point(118, 467);
                        _swatchPurple.Location = new Point(204, 505);
                        _swatchRed.Location = new Point(59, 467);
                        _swatchWhite.Location = new Point(117, 546);
                        _swatchYellow.Location = new Point(234, 466);
                        break;
                    }
                case 2:
                    {
                        // Handlers exist from here on, but the gated ones do nothing until
                        // _playing is set.
                        _arrowDown.PressEnded += (object s, PressEventArgs e) => ArrowDown();
                        _arrowDown.Enable();

                        _arrowUp.PressEnded += (object s, PressEventArgs e) => ArrowUp();
                        _arrowUp.Enable();

                        _eraser.PressEnded += (object s, PressEventArgs e) => EraseCurrentImage();
                        _eraser.Enable();

                        // Sliders are wired only after interaction 1 has placed them, because
                        // InitializeSlider reads slider.X for the starting channel.
                        InitializeSlider(_sliderBlue);
                        InitializeSlider(_sliderGreen);
                        InitializeSlider(_sliderRed);

                        // Each swatch stores preset slider X values for red, green and blue; for
                        // example brown (375, 340, 305) converts to 128, 64, 0 and purple (410,
                        // 340, 445) to 191, 64, 255.
                        InitializeSwatch(_swatchBlack, _black, SLIDER_MIN, SLIDER_MIN, SLIDER_MIN);
                        InitializeSwatch(_swatchBlue, _blue, SLIDER_MIN, SLIDER_MIN, SLIDER_MAX);
                        InitializeSwatch(_swatchBrown, _brown, 375, 340, SLIDER_MIN);
                        InitializeSwatch(_swatchGray, _gray, 375, 375, 375);
                        InitializeSwatch(_swatchGreen, _green, SLIDER_MIN, SLIDER_MAX, SLIDER_MIN);
                        InitializeSwatch(_swatchOrange, _orange, SLIDER_MAX, 375, SLIDER_MIN);
                        InitializeSwatch(_swatchPink, _pink, SLIDER_MAX, 340, 375);
                        InitializeSwatch(_swatchPurple, _purple, 375 + 35, 340, SLIDER_MAX);
                        InitializeSwatch(_swatchRed, _red, SLIDER_MAX, SLIDER_MIN, SLIDER_MIN);
                        InitializeSwatch(_swatchWhite, _white, SLIDER_MAX, SLIDER_MAX, SLIDER_MAX);
                        InitializeSwatch(_swatchYellow, _yellow, SLIDER_MAX, SLIDER_MAX, SLIDER_MIN);

                        // Index 0 is the tutorial image when the tutorial runs, otherwise Image1.
                        _currentImage = _fullImages[0];

                        // Computes channels from the starting slider positions so the brush color
                        // is set before any drawing.
                        SlidersToColors();
                        ColorUpdate();
                        break;
                    }
                case 3:
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                        break;
                    }
                case 4:
                    {
                        // Only the first three thumbnails get slots; each is scaled to a quarter,
                        // and Position starts equal to the list index.
                        for (int i = 0; i < _thumbnails.Count; i++) {
                            if (i < 3)
                                _thumbnails[i].Location = THUMBNAILS_POS[i];
                            _thumbnails[i].Resize(.25, true);
                            // With the tutorial, thumbnails 0 and 1 both get Audio1 and thumbnail
                            // i gets clip i - 1 after that, so the tutorial picture and Image1
                            // share a description. With five clips this lookup covers up to six
                            // thumbnails with the tutorial and five without.
                            _thumbnails[i].Vars["Audio"] = _thumbnailAudios[ShouldPlayTutorial() && i > 0 ? i - 1 : i];
                            _thumbnails[i].PressEnded += ThumbnailChanged;
                            _thumbnails[i].Vars["Position"] = i;
                            _thumbnails[i].Enable();
                        }

                        _currentImage.Location = FULL_IMAGE_POS;
                        _currentImage.ZIndex = IMAGE_ZINDEX;
                        _currentImage.Enable();

                        _colorSwatchRect.Location = new Point(490, 480);

                        for (int i = 0; i < _fullImages.Count; i++) {
                            // Every image gets these handlers, not just the current one, since
                            // each can become current. Finishing a press counts a click, restarts
                            // the 15-second idle timeout and jumps to interaction 1 of the running
                            // state, which in State 2 checks the five-click prompt.
                            _fullImages[i].PressEnded += (sender, pressEventArgs) => {
                                if (!_playing)
                                    return;
                                _clicks++;
                                TimeOutManager.Start(15000);
                                TimeOutManager.Restart();
                                StateManager.GoToInteraction(1);
                            };
                            // Starting a press plays the scribble sound and stops the idle
                            // timeout, so time spent drawing is not counted as idle.
                            _fullImages[i].PressBegan += (sender, pressEventArgs) => {
                                if (!_playing)
                                    return;
                                AudioManager.PlaySfx(_scribbleSfx, .5f);
                                TimeOutManager.Stop();
                            };
                        }
                        _crayonCursorOverlay.Location = new Point(0, 0);
                        // Keeps the demo cursor drawn above everything else.
                        _crayonCursor.ZIndex = 1000;
                        // Without the tutorial, the rest of State 1 is skipped.
                        if (!ShouldPlayTutorial())
                            StateManager.GoToState(2);
                        break;
                    }
                case 5:
                    {
                        // Opens input for the demo, because the scripted ChangeSwatch,
                        // EraseCurrentImage, ArrowUp and ArrowDown calls below return early while
                        // _playing is false.
                        _playing = true;
                        _crayonCursor.Location = new Point(400, 200);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                        break;
                    }
                case 6:
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                        break;
                    }
                case 7:
                    {
                        // Interactions 7 to 9 show picking red: move to the red swatch, press it,
                        // then carry the color back.
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(65, 470), 750));
                        break;
                    }
                case 8:
                    {
                        _swatchRed.Highlight();
                        // Same preset as a press on the red swatch: red 255, green 0, blue 0.
                        ChangeSwatch(_red, SLIDER_MAX, SLIDER_MIN, SLIDER_MIN);
                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 9:
                    {
                        _swatchRed.Unhighlight();
                        // Paints the cursor with the new mix so it reads as a crayon of that
                        // color.
                        _crayonCursor.Effect = new FillEffect { FillColor = _colorSwatchRect.GetColor() };
                        // Resets the forced-drawing start point before the cursor returns to begin
                        // a new run of scripted strokes.
                        _currentImage.ResetForceDrawingStartPoint();
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(400, 200), 750));
                        break;
                    }
                case 10:
                    {
                        // Interactions 10 to 15 move the cursor left in 25-pixel stages,
                        // alternating y near 225 and 200 with random offsets from
                        // RandomFactory.Next(0, 35), while the None branch draws along the path.
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(375 + RandomFactory.Next(0, 35), 225 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 11:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(350 + RandomFactory.Next(0, 35), 200 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 12:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(325 + RandomFactory.Next(0, 35), 225 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 13:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(300 + RandomFactory.Next(0, 35), 200 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 14:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(275 + RandomFactory.Next(0, 35), 225 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 15:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(250 + RandomFactory.Next(0, 35), 200 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 16:
                    {
                        // Interaction 16 narrates the sliders; interactions 17 to 20 then
                        // demonstrate dragging green.
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                        break;
                    }
                case 17:
                    {
                        // After the red swatch preset the green slider sits at 305, so the cursor
                        // goes to (310, Y + 10).
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(_sliderGreen.X + 5, _sliderGreen.Y + 10), 750));
                        break;
                    }
                case 18:
                    {
                        _sliderGreen.Highlight();
                        AudioManager.PlaySfx(_sliderSfx, .5f);
                        break;
                    }
                case 19:
                    {
                        // Moves the cursor 125 pixels right, to X 435; the None branch sets green
                        // to cursor X - 8, so it ends near 427, channel about 222, giving roughly
                        // (255, 222, 0).
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(_crayonCursor.X + 125, _crayonCursor.Y), 750));
                        break;
                    }
                case 20:
                    {
                        _sliderGreen.Unhighlight();
                        _crayonCursor.Effect = new FillEffect { FillColor = _colorSwatchRect.GetColor() };
                        _currentImage.ResetForceDrawingStartPoint();
                        // Interactions 21 to 25 scribble again in the new color, this time moving
                        // right.
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(250, 200), 750));
                        break;
                    }
                case 21:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(275 + RandomFactory.Next(0, 35), 225 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 22:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(300 + RandomFactory.Next(0, 35), 200 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 23:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(325 + RandomFactory.Next(0, 35), 225 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 24:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(350 + RandomFactory.Next(0, 35), 200 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 25:
                    {
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(375 + RandomFactory.Next(0, 35), 225 + RandomFactory.Next(0, 35)), 250f));
                        break;
                    }
                case 26:
                    {
                        // Interactions 26 to 29 show the eraser: narrate with it highlighted, move
                        // to it, then erase the demo strokes.
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
                        _eraser.Highlight();
                        break;
                    }
                case 27:
                    {
                        _eraser.Unhighlight();
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(_eraser.X + 20, _eraser.Y + 10), 750));
                        break;
                    }
                case 28:
                    {
                        _eraser.Highlight();
                        EraseCurrentImage();
                        StateManager.WaitFor(Delay(1500));
                        break;
                    }
                case 29:
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                        break;
                    }
                case 30:
                    {
                        _eraser.Unhighlight();
                        // Moves to the up arrow at the position interaction 1 gave it.
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(635, 35), 750));
                        break;
                    }
                case 31:
                    {
                        _arrowUp.Highlight();
                        // The tutorial entry leaves both lists here, and every remaining Position
                        // drops by one so the slots start at 0 again. The tutorial image stays
                        // current until interaction 38.
                        _thumbnails.RemoveAt(0);
                        _fullImages.RemoveAt(0);
                        for (int i = 0; i < _thumbnails.Count; i++)
                            _thumbnails[i].Vars["Position"] = (int)_thumbnails[i].Vars["Position"] - 1;
                        // With three pictures left, three ArrowUp calls one second apart rotate
                        // the column back to where it began.
                        ArrowUp();
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 32:
                    {
                        ArrowUp();
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 33:
                    {
                        ArrowUp();                        
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 34:
                    {
                        _arrowUp.Unhighlight();
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(635, 440), 750));
                        break;
                    }
                case 35:
                    {                        
                        _arrowDown.Highlight();
                        // Two ArrowDown calls then step the column back two slots.
                        ArrowDown();
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 36:
                    {
                        ArrowDown();
                        StateManager.WaitFor(Delay(1000));
                        break;
                    }
                case 37:
                    {
                        _arrowDown.Unhighlight();
                        StateManager.WaitFor(_crayonCursor.MoveTo(new Point(620, 232), 750));
                        break;
                    }
                case 38:
                    {
                        // Reset the tutorial image
                        _currentImage.Location = SpriteConstants.OffscreenLocation;
                        _currentImage.Disable();
                        // After the removal at 31, First is Image1, so the demo strokes stay on
                        // the tutorial image, which is now offscreen.
                        _currentImage = _fullImages.First();
                        _currentImage.Location = FULL_IMAGE_POS;
                        _currentImage.ZIndex = IMAGE_ZINDEX;
                        _currentImage.Enable();
                        // Input is closed while the wrap-up narration plays; State 2 opens it
                        // again.
                        _playing = false;
                        _crayonCursor.Visible = false;
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                        break;
                    }
                case 39: // last interaction of the state
                    {
                        StateManager.GoToState(2);
                        break;
                    }
                default:
                    // Any interaction number not listed is repeated.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Clips are loaded by media name; AudioManager_AudioStarted and AudioManager_AudioStopped
        /// match Instruct8, 9 and 10 by these names, so renaming them breaks those hooks.
        /// </summary>
        protected virtual void State1InitializeAudios() {
            _instruct1 = InitializeAudio("Instruct1_nar", AudioType.Narration);
            _instruct2 = InitializeAudio("Instruct2_nar", AudioType.Narration);
            _instruct3 = InitializeAudio("Instruct3_nar", AudioType.Narration);
            _instruct4 = InitializeAudio("Instruct4_nar", AudioType.Narration);
            _instruct5 = InitializeAudio("Instruct5_nar", AudioType.Narration);
            _instruct6 = InitializeAudioSequence(new[] {InitializeAudio("Instruct6_nar", AudioType.Narration)});
            _instruct7 = InitializeAudio("Instruct7_nar", AudioType.Narration);
            _instruct8 = InitializeAudio("Instruct8_nar", AudioType.Narration);
            _instruct9 = InitializeAudio("Instruct9_nar", AudioType.Narration);
            _instruct10 = InitializeAudio("Instruct10_nar", AudioType.Narration);

            // Audio to read when the color is selected
            _black = InitializeAudio("Art_purpose_black", AudioType.Color);
            _blue = InitializeAudio("Art_purpose_blue", AudioType.Color);
            _brown = InitializeAudio("Art_purpose_brown", AudioType.Color);
            _gray = InitializeAudio("Art_purpose_gray", AudioType.Color);
            _green = InitializeAudio("Art_purpose_green", AudioType.Color);
            _orange = InitializeAudio("Art_purpose_orange", AudioType.Color);
            _pink = InitializeAudio("Art_purpose_pink", AudioType.Color);
            _purple = InitializeAudio("Art_purpose_purple", AudioType.Color);
            _red = InitializeAudio("Art_purpose_red", AudioType.Color);
            _white = InitializeAudio("Art_purpose_white", AudioType.Color);
            _yellow = InitializeAudio("Art_purpose_yellow", AudioType.Color);
        }

        /// <summary>
        /// Picks the number of pictures from DataSet: 3 for 26, 27, 28, 53 or 54; 4 for 29 or 55; 5
        /// otherwise. Each picture is loaded twice under the same name, once drawable and once as a
        /// thumbnail, which the MediaName match in ThumbnailChanged relies on.
        /// </summary>
        protected virtual void PopulateImageLists() {
            int num;

            if (DataSet == 53 || DataSet == 53 || DataSet == 54 || DataSet == 26 || DataSet == 27 || DataSet == 28) {
                foreach (var i in Enumerable.Range(1, 3)) {
                    num = i;
                    _fullImages.Add(InitializeDrawableGraphic(String.Format("Image{0}", num), addToList: true));
                    _thumbnails.Add(InitializeGraphic(String.Format("Image{0}", num)));
                }
            } else if (DataSet == 55 || DataSet == 29) {
                foreach (var i in Enumerable.Range(1, 4)) {
                    num = i;
                    _fullImages.Add(InitializeDrawableGraphic(String.Format("Image{0}", num), addToList: true));
                    _thumbnails.Add(InitializeGraphic(String.Format("Image{0}", num)));
                }
            } else {
                foreach (var i in Enumerable.Range(1, 5)) {
                    num = i;
                    _fullImages.Add(InitializeDrawableGraphic(String.Format("Image{0}", num), addToList: true));
                    _thumbnails.Add(InitializeGraphic(String.Format("Image{0}", num)));
                }
            }

            // Get the thumbnail description audios, same for all datasets
            foreach (var i in Enumerable.Range(1, 5)) {
                num = i;
                _thumbnailAudios.Add(InitializeAudio(String.Format("Audio{0}", num), AudioType.Color));
            }
        }

        [State(2)]
        public void State2_GameLoop() {
            // Interaction 0 starts free play; later presses on a picture jump to interaction 1.
            switch (StateManager.Interaction) {
                case 0: {
                        AudioManager.PlaySfx(_picSelectionSfx, .5f);
                        AudioManager.PlaySfx(_music, .5f, true, false);
                        NavBar.LegacyShow(false, false);
                        ValneRex.Static.UserInput.Enable();
                        _crayonCursor.RegPoint = new Point(7, 3);
                        _crayonCursorOverlay.RegPoint = new Point(7, 3);
                        // 180000 ms is three minutes of drawing; when it elapses ActivityComplete
                        // ends play.
                        _allowedDrawTimer = InitializeActivityTimer(180000, ActivityComplete, false);
                        _allowedDrawTimer.Start();
                        _playing = true;
                        // Registers Instruct8 as the last instruction; when it starts and stops,
                        // the audio hooks highlight and unhighlight all swatches.
                        AudioManager.SetLastInstruction(_instruct8);
                        // 15-second idle timeout. When TimedOutEventArgs.Times reaches 3 the
                        // drawing clock is paused, and a click on the timeout screen resumes it.
                        TimeOutManager.Start(15000);
                        TimeOutManager.TimedOut +=
                            delegate(object sender, TimedOutEventArgs args) {
                                if (args.Times == 3)
                                    _allowedDrawTimer.Pause();
                            };
                        TimeOutManager.TimeOutScreenClicked +=
                            delegate(object sender, EventArgs args) { _allowedDrawTimer.Resume(); };
                        break;
                    }
                case 1:
                    {
                        // Plays the want-more-color narration once, after the fifth finished
                        // press, and shows the Forward button.
                        if (PlayWantColorMoreAudio()) {
                            AudioManager.PlayInstruction(_instruct9);
                            NavBar.EnableButton(NavBarButton.Forward, false);
                            NavBar.LegacyShow(false, false);
                        }
                        break;
                    }

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Returns true only on the first call made with _clicks at 5 or more; every later call
        /// returns false. Virtual, so a subclass can change the rule.
        /// </summary>
        protected virtual bool PlayWantColorMoreAudio() {
            if (_clicks >= 5) {
                if (!_firstTimeFiveClicks) {
                    _firstTimeFiveClicks = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Plays the closing narration, closes the gated input through _playing and stops drawing
        /// on the current image. Other images can no longer become current, because
        /// ThumbnailChanged also checks _playing.
        /// </summary>
        private void ActivityComplete(object sender, ActivityTimerEventArgs e) {
            AudioManager.PlayInstruction(_instruct10);
            NavBar.EnableButton(NavBarButton.Forward, false);
            NavBar.LegacyShow(false, false);
            _playing = false;
            _currentImage.IsDrawable = false;
        }

        /// <summary>
        /// Only data set 26 runs the tutorial. PopulateImageLists gives it three pictures, so four
        /// thumbnails exist until interaction 31 drops the tutorial one.
        /// </summary>
        protected virtual bool ShouldPlayTutorial() {
            return DataSet == 26;
        }

        /// <summary>
        /// Dragging updates this slider's channel and repaints the color; releasing only restarts
        /// the idle timeout. This handler is not gated by _playing.
        /// </summary>
        private void InitializeSlider(IGraphic slider) {
            slider.PressEnded += (object param0, PressEventArgs param1) => { TimeOutManager.Restart(); };
            slider.PressMoved += (sender, args) => {
                SliderUpdate(slider);
                ColorUpdate();
            };
            slider.Vars["Color"] = ConvertSliderPositionToRGB(slider.X);
            slider.Enable();
        }

        /// <summary>
        /// The closure keeps the preset X values, so each press on a swatch reproduces its color.
        /// </summary>
        private void InitializeSwatch(IGraphic swatch, IAudio colorAudio, double redSlider, double greenSlider, double blueSlider) {
            swatch.PressEnded += (s, e) => ChangeSwatch(colorAudio, redSlider, greenSlider, blueSlider);
            swatch.Enable();
        }

        /// <summary>
        /// Moves the column one slot down the screen: each Position rises by one modulo the count.
        /// With four thumbnails, positions 0, 1, 2, 3 become 1, 2, 3, 0, so the one that was at 3
        /// comes to the top slot and the one leaving slot 2 goes offscreen.
        /// </summary>
        private void ArrowUp() {
            if (!_playing)
                return;

            TimeOutManager.Restart();
            AudioManager.PlaySfx(_arrowSfx, .5f);

            for (int i = 0; i < _thumbnails.Count; i++) {
                _thumbnails[i].Vars["Position"] = ((int)_thumbnails[i].Vars["Position"] + 1) % _thumbnails.Count;
                if ((int) _thumbnails[i].Vars["Position"] < 3)
                    _thumbnails[i].Location = THUMBNAILS_POS[(int) _thumbnails[i].Vars["Position"]];
                else
                    _thumbnails[i].Location = SpriteConstants.OffscreenLocation;
            }
        }

        /// <summary>
        /// Reverse of ArrowUp. In C#, % keeps the sign, so 0 - 1 gives -1 rather than count - 1,
        /// and the check below wraps it: with four thumbnails, 0 becomes 3 and goes offscreen.
        /// </summary>
        private void ArrowDown() {
            if (!_playing)
                return;

            TimeOutManager.Restart();
            AudioManager.PlaySfx(_arrowSfx, .5f);

            for (int i = 0; i < _thumbnails.Count; i++) {
                _thumbnails[i].Vars["Position"] = ((int)_thumbnails[i].Vars["Position"] - 1) % _thumbnails.Count;
                if ((int)_thumbnails[i].Vars["Position"] < 0)
                    _thumbnails[i].Vars["Position"] = _thumbnails.Count - 1;
                if ((int)_thumbnails[i].Vars["Position"] < 3)
                    _thumbnails[i].Location = THUMBNAILS_POS[(int)_thumbnails[i].Vars["Position"]];
                else
                    _thumbnails[i].Location = SpriteConstants.OffscreenLocation;
            }
        }

        /// <summary>
        /// Moves all three sliders to the preset, recomputes the channels, repaints, speaks the
        /// color name and restarts the idle timeout. White (445, 445, 445) gives 255, 255, 255.
        /// </summary>
        private void ChangeSwatch(IAudio colorAudio, double sliderRed, double sliderGreen, double sliderBlue) {
            if (!_playing)
                return;

            _sliderRed.X = sliderRed;
            _sliderGreen.X = sliderGreen;
            _sliderBlue.X = sliderBlue;
            SlidersToColors();
            ColorUpdate();
            AudioManager.Play(colorAudio);
            TimeOutManager.Restart();
        }

        /// <summary>
        /// Speaks the pressed thumbnail's description, hides and disables the old image, and shows
        /// the image whose MediaName matches the thumbnail's. Single throws if no image, or more
        /// than one, has that name.
        /// </summary>
        private void ThumbnailChanged(object sender, PressEventArgs pressEventArgs) {
            if (!_playing)
                return;

            AudioManager.Play((IAudio) (sender as ISprite).Vars["Audio"]);
            _currentImage.Location = SpriteConstants.OffscreenLocation;
            _currentImage.Disable();
            _currentImage = _fullImages.Single(i => i.MediaName == (sender as IGraphic).MediaName);
            _currentImage.Location = FULL_IMAGE_POS;
            _currentImage.ZIndex = IMAGE_ZINDEX;
            _currentImage.Enable();
        }

        /// <summary>
        /// Plays the erase sound and erases the current image only; the idle timeout is restarted
        /// first.
        /// </summary>
        private void EraseCurrentImage() {
            if (!_playing)
                return;

            TimeOutManager.Restart();
            AudioManager.PlaySfx(_eraseSfx, .5f);
            _currentImage.Erase();
        }

        /// <summary>
        /// Keeps the slider 8 pixels left of the cursor, clamped to the track: cursor X 300 gives
        /// 305, 400 gives 392 and 460 gives 445.
        /// </summary>
        private void TutorialSliderUpdate(IGraphic slider) {
            if (_crayonCursor.X - 8 < SLIDER_MIN)
                slider.X = SLIDER_MIN;
            else if (_crayonCursor.X - 8 > SLIDER_MAX)
                slider.X = SLIDER_MAX;
            else
                slider.X = _crayonCursor.X - 8;

            slider.Vars["Color"] = ConvertSliderPositionToRGB(slider.X);
        }

        /// <summary>
        /// Refreshes only the dragged slider's channel; the drag limits set in interaction 1 keep X
        /// inside the track.
        /// </summary>
        private void SliderUpdate(IGraphic slider) {
            slider.Vars["Color"] = ConvertSliderPositionToRGB(slider.X);
        }

        /// <summary>
        /// Needed after code sets slider X directly, because ColorUpdate reads Vars["Color"], not
        /// X.
        /// </summary>
        private void SlidersToColors() {
            _sliderRed.Vars["Color"] = ConvertSliderPositionToRGB(_sliderRed.X);
            _sliderGreen.Vars["Color"] = ConvertSliderPositionToRGB(_sliderGreen.X);
            _sliderBlue.Vars["Color"] = ConvertSliderPositionToRGB(_sliderBlue.X);
        }

        /// <summary>
        /// Convert.ToInt32 rounds half to even, so the 127.5 from X 375 becomes 128. Every image
        /// gets the brush color, so the mix carries over when the child switches pictures.
        /// </summary>
        private void ColorUpdate() {
            var color = new QuaviTix.Color(Convert.ToInt32(_sliderRed.Vars["Color"]), Convert.ToInt32(_sliderGreen.Vars["Color"]), Convert.ToInt32(_sliderBlue.Vars["Color"]));
            _colorSwatchRect.SetColor(color);
            foreach (IDrawableGraphic image in _fullImages)
                image.BrushColor = color;
        }

        /// <summary>
        /// Linear map over the 140-pixel track: 305 gives 0, 340 gives 63.75, 375 gives 127.5 and
        /// 445 gives 255.
        /// </summary>
        protected double ConvertSliderPositionToRGB(double x) {
            return 255 * (1 - ((SLIDER_MAX - x) / 140));
        }

        /// <summary>
        /// Timer callback scheduled when Instruct9_nar begins.
        /// </summary>
        public void HighlightLetsGo(object sender, ActivityTimerEventArgs e) {
            NavBar.Highlight(NavBarButton.Forward);
        }

        /// <summary>
        /// Called when Instruct8_nar starts; UnhighlightColors undoes it when the clip stops.
        /// </summary>
        protected void HighlightColors() {
            _swatchBlack.Highlight();
            _swatchBlue.Highlight();
            _swatchBrown.Highlight();
            _swatchGray.Highlight();
            _swatchGreen.Highlight();
            _swatchOrange.Highlight();
            _swatchPink.Highlight();
            _swatchPurple.Highlight();
            _swatchRed.Highlight();
            _swatchWhite.Highlight();
            _swatchYellow.Highlight();
        }

        protected void UnhighlightColors() {
            _swatchBlack.Unhighlight();
            _swatchBlue.Unhighlight();
            _swatchBrown.Unhighlight();
            _swatchGray.Unhighlight();
            _swatchGreen.Unhighlight();
            _swatchOrange.Unhighlight();
            _swatchPink.Unhighlight();
            _swatchPurple.Unhighlight();
            _swatchRed.Unhighlight();
            _swatchWhite.Unhighlight();
            _swatchYellow.Unhighlight();
        }

        /// <summary>
        /// Narration is matched by name. For Instruct9, any pending lets-go timer is disposed and
        /// replaced, so only one Forward highlight is scheduled, 5200 ms after the narration
        /// starts.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e) {
            if (e.AudioRecord.Name == "Instruct8_nar")
            {
                HighlightColors();
            }
            if (e.AudioRecord.Name == "Instruct9_nar")
            {
                if (_letsGoTimer != null)
                {
                    _letsGoTimer.Dispose();
                    _letsGoTimer = null;
                }
                _letsGoTimer = InitializeActivityTimer(5200, HighlightLetsGo, false);
                _letsGoTimer.Start();
            }
            if (e.AudioRecord.Name == "Instruct10_nar")
            {
                NavBar.Highlight(NavBarButton.Forward);
            }
        }

        /// <summary>
        /// Undoes the highlights set in AudioManager_AudioStarted when the matching narration
        /// stops.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
            if (e.AudioRecord.Name == "Instruct8_nar")
            {
                UnhighlightColors();
            }
            if (e.AudioRecord.Name == "Instruct9_nar")
            {
                NavBar.Unhighlight(NavBarButton.Forward);
            }
            if (e.AudioRecord.Name == "Instruct10_nar")
            {
                NavBar.Unhighlight(NavBarButton.Forward);
            }
        }

        /// <summary>
        /// Either timer may still be null if State 2 or Instruct9_nar never ran.
        /// </summary>
        public override void Dispose() {
            if (_allowedDrawTimer != null) {
                _allowedDrawTimer.Dispose();
            }
            if (_letsGoTimer != null) {
                _letsGoTimer.Dispose();
            }
            base.Dispose();
        }
    }
}
