/*
 * Defines the opening of a reading activity built on the ValneRex framework: a large set of audio,
 * graphic, text, video and animation fields, plus protected test_ accessors that hand those
 * private sprites to derived code. State1 is the entry state, and it is split by
 * StateManager.Interaction. Interaction 0 sends data sets 2 to 9 to other state numbers. The later
 * interactions load the background, intro video and main-idea graphic, play two videos in turn,
 * then wire press and audio events and enable input. The fields belong to a partial class, so
 * assets created in State1 stay reachable from the class's other states and handlers.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex;
using ValneRex.Attributes;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;

namespace SelvoVel.IntroToMainIdea
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Production)]
    [ProductFeature(Product.Reading)]
    public partial class IntroToMainIdea : Activity
    {

        /// <summary>
        /// BATS, GM, PPE and MAYA hold 3, 7, 8 and 9, the same values State1 tests DataSet against
        /// when it routes to state 16; State1 compares the literal numbers, so changing a constant
        /// does not change that routing.
        /// </summary>
        private const int BATS = 3;
        private const int GM = 7;
        private const int PPE = 8;
        private const int MAYA = 9;

        /// <summary>
        /// The cue point audio and text are kept apart from the numbered IMIQ clips; State1 does
        /// not create them, so they are null until assigned elsewhere in the class.
        /// </summary>
        private IAudio _cuePointAudio;
        private IText _cuePointText;
        /// <summary>
        /// The _imiq fields hold clips named by their asset numbers; State1 loads only IMIQ_1 and
        /// IMIQ_44, both as AudioType.Instruction, and plays only _imiq1.
        /// </summary>
        private IAudio _imiq1;
        private IAudio _imiq11;
        private IAudio _imiq18;
        private IAudio _imiq33;
        private IAudio _imiq44;
        private IAudio _imiq47;
        private IAudio _imiq51;
        private IAudio _imiq52;
        private IAudio _imiq53;
        private IAudio _imiq54;
        private IAudio _imiq55;
        private IAudio _imiq56;
        private IAudio _imiq57;
        private IAudio _imiq58;
        private IAudio _imiq59;
        private IAudio _imiq60;
        private IAudio _imiq61;
        private IAudio _imiq62;
        private IAudio _imiq63;
        private IAudio _imiq64;
        private IAudio _imiq65;
        private IAudio _imiq66;
        private IAudio _imiq67;
        private IAudio _imiq68;
        private IAudio _incorrect;
        private IAudio _imiqAnim8;
        private IAudio _imiqAnim10;
        private IAudio _imiqAnim12;
        private IAudio _imiqAnim14;
        private IAudio _fillingMiBox;
        private IAudio _poofEff;
        private IAudio _wordsFallIntoQuestion;
        private IAudio _bloopbloopbloopbloop;
        /// <summary>
        /// The three answer boxes are returned as they are by test_answerBox1 to 3, while
        /// test_correctAnswer and test_incorrectAnswer1 and 2 pick a box through helper calls
        /// instead.
        /// </summary>
        private IGraphic _answerBox1;
        private IGraphic _answerBox2;
        private IGraphic _answerBox3;
        private IGraphic _animTextBox;
        private IGraphic _mostlyAbout;
        private IGraphic _mostlyAboutText;
        private IGraphic _anotherTitle;
        private IGraphic _anotherTitleText;
        private IGraphic _summary;
        private IGraphic _summaryText;
        private IGraphic _authorsPurpose;
        private IGraphic _authorsPurposeText;
        /// <summary>
        /// These anim clips are typed IAnimation, unlike IVideo fields such as _imiqAnim1, and they
        /// alternate in numbering with the IAudio fields _imiqAnim8, 10, 12 and 14 above.
        /// </summary>
        private IAnimation _imiqAnim9;
        private IAnimation _imiqAnim11;
        private IAnimation _imiqAnim13;
        private IAnimation _imiqAnim15;

        /// <summary>
        /// Each test_ property is a read-only pass-through: its getter returns whatever the field
        /// holds at that moment, which is null until the sprite has been created; for _textMainIdea
        /// that happens in State1 interaction 1.
        /// </summary>
        protected IGraphic test_textMainIdea
        {
            get
            {
                return _textMainIdea;
            }
        }

        protected IGraphic test_sorry1Box1
        {
            get
            {
                return this._sorry1Box1;
            }
        }

        protected IGraphic test_sorry1Box2
        {
            get
            {
                return this._sorry1Box2;
            }
        }

        protected IGraphic test_sorry1Box3
        {
            get
            {
                return this._sorry1Box3;
            }
        }

        protected IGraphic test_sorry2Box1
        {
            get
            {
                return this._sorry2Box1;
            }
        }

        protected IGraphic test_sorry2Box2
        {
            get
            {
                return this._sorry2Box2;
            }
        }

        protected IGraphic test_sorryMapBox1Yellow
        {
            get
            {
                return this._sorryMapBox1Yellow;
            }
        }

        protected IGraphic test_sorryMapBox2Yellow
        {
            get
            {
                return this._sorryMapBox2Yellow;
            }
        }

        protected IGraphic test_sorryMapBox3Yellow
        {
            get
            {
                return this._sorryMapBox3Yellow;
            }
        }

        protected IGraphic test_seahorseMapDetail1Empty
        {
            get
            {
                return this._seahorseMapDetail1Empty;
            }
        }

        protected IGraphic test_seahorseMapDetail2Full
        {
            get
            {
                return this._seahorseMapDetail2Full;
            }
        }

        protected IGraphic test_seahorseMapDetail3Full
        {
            get
            {
                return this._seahorseMapDetail3Full;
            }
        }

        protected IGraphic test_hibernationMapDetail1Empty
        {
            get
            {
                return this._hibernationMapDetail1Empty;
            }
        }

        protected IGraphic test_hibernationMapDetail2Full
        {
            get
            {
                return this._hibernationMapDetail2Full;
            }
        }

        protected IGraphic test_hibernationMapDetail3Full
        {
            get
            {
                return this._hibernationMapDetail3Full;
            }
        }

        protected IGraphic test_sharkMapDetail1Empty
        {
            get
            {
                return this._sharkMapDetail1Empty;
            }
        }

        protected IGraphic test_sharkMapDetail2Full
        {
            get
            {
                return this._sharkMapDetail2Full;
            }
        }

        protected IGraphic test_sharkMapDetail3Full
        {
            get
            {
                return this._sharkMapDetail3Full;
            }
        }

        protected IGraphic test_sandMapDetail1Empty
        {
            get
            {
                return this._sandMapDetail1Empty;
            }
        }

        protected IGraphic test_sandMapDetail2Full
        {
            get
            {
                return this._sandMapDetail2Full;
            }
        }

        protected IGraphic test_sandMapDetail3Full
        {
            get
            {
                return this._sandMapDetail3Full;
            }
        }

        protected IGraphic test_mostlyAbout
        {
            get
            {
                return this._mostlyAbout;
            }
        }

        protected IGraphic test_anotherTitle
        {
            get
            {
                return this._anotherTitle;
            }
        }

        protected IGraphic test_summary
        {
            get
            {
                return this._summary;
            }
        }

        protected IGraphic test_authorsPurpose
        {
            get
            {
                return this._authorsPurpose;
            }
        }

        protected IGraphic test_answerBox1
        {
            get
            {
                return _answerBox1;
            }
        }

        protected IGraphic test_answerBox2
        {
            get
            {
                return _answerBox2;
            }
        }

        protected IGraphic test_answerBox3
        {
            get
            {
                return _answerBox3;
            }
        }

        /// <summary>
        /// Unlike the accessors above, this one calls GetCorrectAnswerBox on every read instead of
        /// returning a stored field, so its result follows whatever that method reads at the time
        /// of the call.
        /// </summary>
        protected IGraphic test_correctAnswer
        {
            get
            {
                return GetCorrectAnswerBox();
            }
        }

        /// <summary>
        /// Passes 1 to GetIncorrectAnswerBox, and test_incorrectAnswer2 passes 2; the index is
        /// handed on unchanged and its meaning is set by that method.
        /// </summary>
        protected IGraphic test_incorrectAnswer1
        {
            get
            {
                return GetIncorrectAnswerBox(1);
            }
        }

        protected IGraphic test_incorrectAnswer2
        {
            get
            {
                return GetIncorrectAnswerBox(2);
            }
        }

        protected IButtonSprite test_checkButton
        {
            get
            {
                return this._checkButton;
            }
        }

        private IAudio _circleTopicEff;

        /// <summary>
        /// Maps a string key to an int; readonly fixes only the reference, so the dictionary starts
        /// empty and entries can still be added or changed.
        /// </summary>
        private readonly Dictionary<string, int> _wordInstances = new Dictionary<string, int>();

        /// <summary>
        /// Each answer array holds three sentences as ordinary instance fields, not readonly, so
        /// another member could swap in a different array; nothing in the arrays marks which entry
        /// is the right one.
        /// </summary>
        private string[] GM_ANSWERS = new string[]
        {
            "A brown bat can eat 150 mosquitoes in 15 minutes.",
            "Many people think that all bats are dangerous.",
            "Bananas, mangoes, and figs are important plants."
        };

        private string[] PPE_ANSWERS = new string[]
        {
            "Bats are helpful, so people put bat houses out to attract them.",
            "Bats attract beetles and moths to people’s gardens.",
            "The bat houses keep the bats from flying around people’s yards."
        };

        /// <summary>
        /// The MAYA entries each pack two numbered statements into one string, so each string still
        /// counts as a single entry of the three.
        /// </summary>
        private string[] MAYA_ANSWERS = new string[]
        {
            "1) Bats eat bugs. 2) Bats spread seeds.",
            "1) Bats are creepy. 2) Bats eat fruit.",
            "1) Bats live in backyards. 2) Bats are harmful."
        };

        private IText _questionText;
        private IText _answerText1;
        private IText _answerText2;
        private IText _answerText3;
        private IText _anim5Text;
        private IText _anim6Text;
        private IVideo _introVideo;
        private IVideo _imiqAnim1;
        /// <summary>
        /// _correctAnswer and _answerSelected are plain ints that start at 0, and
        /// _isCorrectOnFirstAnswer starts false; State1 sets none of them.
        /// </summary>
        private int _correctAnswer;
        /// <summary>
        /// _answerText and _answerAudio are array references that start null; State1 never assigns
        /// them.
        /// </summary>
        private string[] _answerText;
        private IAudio[] _answerAudio;
        private IAudio _imiq2;
        private IAudio _imiq3;
        private IAudio _imiq4;
        private IAudio _imiq5;
        private IAudio _imiq6;
        private IAudio _imiq6b;
        private IAudio _imiq8;
        private IAudio _imiq9;
        private IAudio _imiq10;
        private IAudio _imiq12;
        private IAudio _imiq13;
        private IAudio _imiq14;
        private IAudio _imiq15;
        private IAudio _imiq16;
        private IAudio _imiq16b;
        private IAudio _imiq17;
        private IAudio _imiq19;
        private IAudio _imiq19b;
        private IAudio _imiq20;
        private IAudio _imiq21;
        private IAudio _imiq22;
        private IAudio _imiq23;
        private IAudio _imiq24;
        private IAudio _imiq25;
        private IAudio _imiq26;
        private IAudio _imiq27;
        private IAudio _imiq28;
        private IAudio _imiq29;
        private IAudio _imiq90;
        private IAudio _imiq91;
        private IAudio _imiq30;
        private IAudio _imiq31;
        private IAudio _imiq32;
        private IAudio _imiq34;
        private IAudio _imiq35;
        private IAudio _imiq36;
        private IAudio _imiq37;
        private IAudio _imiq38;
        private IAudio _imiq39;
        private IAudio _imiq40;
        private IAudio _imiq41;
        private IAudio _imiq42;
        private IAudio _imiq43;
        private IAudio _imiqSorryTitle;
        private IAudio _imiqSorryLine1;
        private IAudio _imiqSorryLine2;
        private IAudio _imiqSorryLine3;
        private IAudio _imiqSorryLine4;
        private IAudio _imiqSorryLine5;
        private IAudio _state9Audio;
        private IButtonSprite _checkButton;
        private IGraphic _background;
        private IGraphic _textMainIdea;
        private IGraphic _sorryTextBox;
        private IGraphic _sorryIcon;
        private IGraphic _topicBubble1;
        private IGraphic _circleTopic;
        private IGraphic _circleLarge;
        private IGraphic _circleSkinny;
        private IGraphic _sorry1Box1;
        private IGraphic _sorry1Box2;
        private IGraphic _sorry1Box3;
        private IGraphic _topicBubble2;
        private IGraphic _sorry2Box1;
        private IGraphic _sorry2Box2;
        private IGraphic _sorryMapMain;
        private IGraphic _sorryMapBox1Empty;
        private IGraphic _sorryMapBox2Empty;
        private IGraphic _sorryMapBox3Empty;
        private IGraphic _sorryMapBox1Yellow;
        private IGraphic _sorryMapBox2Yellow;
        private IGraphic _sorryMapBox3Yellow;
        private IGraphic _sorryMapBox1Full;
        private IGraphic _sorryMapBox2Full;
        private IGraphic _sorryMapBox3Full;
        private IText _storyTitle;
        private IText _storyLine1;
        private IText _storyBullet2;
        private IText _storyLine2;
        private IText _storyBullet3;
        private IText _storyLine3;
        private IText _storyBullet4;
        private IText _storyLine4;
        private IText _storyLine5;


        private int _answerSelected;
        private bool _isCorrectOnFirstAnswer;
        private IAudio _imiq45;
        private IAudio _imiq46;
        private IAudio _imiq48;
        private IAudio _imiq49;
        private IAudio _imiq50;
        private IGraphic _seahorseMapMainEmpty;
        private IGraphic _seahorseMapMainText;
        private IGraphic _seahorseMapDetail1Empty;
        private IGraphic _seahorseMapDetail1Text;
        private IGraphic _seahorseMapDetail2Full;
        private IGraphic _seahorseMapDetail3Full;
        private IGraphic _seahorseIcon;
        private IAudio _imiq69;
        private IAudio _imiq70;
        private IAudio _imiq71;
        private IAudio _imiq72;
        private IAudio _imiq73;
        private IAudio _imiq74;
        private IAudio _imiq75;
        private IAudio _imiq76;
        private IAudio _imiq77;
        private IAudio _imiq78;
        private IAudio _imiq79;
        private IAudio _imiq81;
        private IAudio _imiq82;
        private IAudio _imiq83;
        private IAudio _imiq84;
        private IAudio _imiq85;
        private IAudio _imiq86;
        private IAudio _imiq89;
        private IAudio _imiq92;
        private IAudio _imiq149;
        private IAudio _imiq150;
        private IAudio _imiq151;
        private IAudio _imiq152;
        private IAudio _imiq153;
        private IAudio _imiq154;
        private IAudio _imiq155;
        private IAudio _imiq156;
        private IAudio _imiq157;
        private IAudio _imiq158;
        private IAudio _imiq159;
        private IAudio _imiq160;
        private IAudio _imiq161;
        private IAudio _imiq163;
        private IAudio _imiq164;
        private IAudio _imiq165;
        private IAudio _imiq166;
        private IAudio _imiq167;
        private IAudio _imiq168;
        private IAudio _imiq169;
        private IAudio _imiq170;
        private IAudio _imiq171;
        private IAudio _imiq172;
        private IAudio _imiq173;
        private IAudio _imiq174;
        private IAudio _batsP1L1;
        private IAudio _batsP1L2;
        private IAudio _batsP2L1;
        private IAudio _batsP2L2;
        private IAudio _batsP3L1;
        private IntroToMainIdeaBook _bats;
        private IButtonSprite _closeButton;
        private IGraphic _questionBox;
        private IGraphic _batsMapMainEmpty;
        private IGraphic _batsMapDetails1Full;
        private IGraphic _batsMapDetails2Full;
        private IGraphic _batsMapMainText;
        private IGraphic _page1;
        private IGraphic _page2;
        private IGraphic _page3;
        private IGraphic _batsMapDetails3Full;
        private IGraphic _batsMapDetails4Full;
        private IGraphic _batsMapDetails5Full;
        private IGraphic _batsMapDetailsEmpty;
        private IGraphic answeredBox;
        private IText answeredText;
        private IAudio _imiq162;
        private IAudio _imiq95;
        private IAudio _imiq96;
        private IAudio _imiq97;
        private IAudio _imiq98;
        private IGraphic _hibernationMapMainEmpty;
        private IGraphic _hibernationMapMainText;
        private IGraphic _hibernationMapDetail1Empty;
        private IGraphic _hibernationMapDetail1Text;
        private IGraphic _hibernationMapDetail2Full;
        private IGraphic _hibernationMapDetail3Full;
        private IGraphic _hibernationIcon;
        private IVideo _imiqAnim2;
        private IAudio _imiq93;
        private IAudio _imiq117;
        private IAudio _imiq119;
        private IAudio _imiq120;
        private IAudio _imiq121;
        private IGraphic _sharkMapMainEmpty;
        private IGraphic _sharkMapMainText;
        private IGraphic _sharkMapDetail1Empty;
        private IGraphic _sharkMapDetail1Text;
        private IGraphic _sharkMapDetail2Full;
        private IGraphic _sharkMapDetail3Full;
        private IGraphic _sharkIcon;
        private IAudio _imiq94;
        private IAudio _imiq140;
        private IAudio _imiq142;
        private IAudio _imiq143;
        private IAudio _imiq144;
        private IGraphic _sandMapMainEmpty;
        private IGraphic _sandMapMainText;
        private IGraphic _sandMapDetail1Empty;
        private IGraphic _sandMapDetail1Text;
        private IGraphic _sandMapDetail2Full;
        private IGraphic _sandMapDetail3Full;
        private IGraphic _sandIcon;
        private IVideo _imiqAnim3;
        private IVideo _imiqAnim16;
        private IVideo _imiqAnim7;

        /// <summary>
        /// Passes the dependencies to the Activity base, then builds an ActivityManager around a
        /// new Curriculum that gets the same logger, so this activity holds its own manager
        /// instance rather than receiving a shared one.
        /// </summary>
        public IntroToMainIdea(ActivityDependencies dependencies) : base(dependencies)
        {
            ActivityManager = new ActivityManager(new Curriculum(dependencies.Logger));
        }

        /// <summary>
        /// Data set 6 goes on to the next activity through it (state 602).
        /// </summary>
        private ActivityManager ActivityManager { get; set; }

        /// <summary>
        /// The State(1) attribute ties this method to state number 1; the switch on
        /// StateManager.Interaction chooses which step runs on each call.
        /// </summary>
        [State(1)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                // Interaction 0 routes by DataSet before any asset is loaded, so data sets that
                // jump away never create the intro video or main-idea graphics in State1. For
                // example, DataSet 4 goes straight to state 401, and DataSet 8 joins 3, 7 and 9 at
                // state 16.
                case 0:
                    if (DataSet == 2)
                        StateManager.GoToState(10);
                    else if (DataSet == 3 || DataSet == 9 || DataSet == 7 || DataSet == 8)
                        StateManager.GoToState(16);
                    else if (DataSet == 4)
                        StateManager.GoToState(401);
                    else if (DataSet == 5)
                        StateManager.GoToState(501);
                    else if (DataSet == 6)
                        StateManager.GoToState(601);
                    // For DataSet 1, or any value outside 2 to 9, no jump is made here, so only
                    // those data sets go on to the steps below.
                    break;
                case 1:
                    // Interaction 1 only creates assets; nothing is placed or played until the
                    // following interactions set locations and start playback.
                    _background = InitializeGraphic("Main_background");
                    _introVideo = InitializeVideo("IMIQ_intro");
                    _textMainIdea = InitializeGraphic("text_mainidea");
                    // The highlight sprite is created with _textMainIdea as its second argument,
                    // which ties it to that graphic. It is reached through HighlightSprite rather
                    // than kept in a field of its own.
                    _textMainIdea.HighlightSprite = InitializeGraphic("text_mainidea_hi", _textMainIdea);
                    _imiq1 = InitializeAudio("IMIQ_1", AudioType.Instruction);
                    // IMIQ_44 is loaded here alongside IMIQ_1 but is not played in this state.
                    _imiq44 = InitializeAudio("IMIQ_44", AudioType.Instruction);
                    break;
                case 2:
                    // CenterRegPoint is called before Location is set, so the new location is
                    // applied after the registration point has moved; the later video and the
                    // background skip this call and are placed at (0, 0).
                    _introVideo.CenterRegPoint();
                    _introVideo.Location = new Point(400, 300);
                    // The Play() result is handed to WaitFor, and the next interaction disposes
                    // this video, so playback and disposal are split across two steps.
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 3:
                    // The intro video is disposed before IMIQ_anim1 is initialized. The background
                    // is placed at the origin in the same step, so it is in position by the time
                    // anim1 plays.
                    _introVideo.Dispose();
                    _imiqAnim1 = InitializeVideo("IMIQ_anim1");
                    _background.Location = new Point(0, 0);
                    break;
                case 4: 
                    _imiqAnim1.Location = new Point(0, 0);
                    // As with the intro, anim1's playback goes to WaitFor, and its disposal is
                    // left to interaction 5.
                    StateManager.WaitFor(_imiqAnim1.Play());
                    break;
                case 5:
                    _imiqAnim1.Dispose();
                    _textMainIdea.Location = new Point(107, 209);
                    // The three press events of the main-idea graphic are wired only after anim1
                    // has been disposed, so they are hooked up just before the graphic is enabled.
                    _textMainIdea.PressBegan += TextMainIdea_PressBegan;
                    _textMainIdea.PressEnded += TextMainIdea_PressEnded;
                    _textMainIdea.Pressed += TextMainIdea_Pressed;
                    // The Started and Stopped handlers are attached before PlayInstruction is
                    // called, so the Started event of this playback cannot fire before anything
                    // listens to it.
                    _imiq1.Started += Imiq1_Started;
                    _imiq1.Stopped += Imiq1_Stopped;
                    AudioManager.PlayInstruction(_imiq1, false);
                    _textMainIdea.Enable();
                    // The graphic is enabled and EnableUserInput is called with 15000 and false as
                    // the last steps, after the instruction audio has already been started.
                    EnableUserInput(15000, false);
                    break;
                // Any interaction number not listed, such as 6 or above, calls RepeatInteraction
                // instead, so State1 defines no step past 5.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
