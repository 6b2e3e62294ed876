/*
 * Shows an optional title and a passage of text in steps chosen by the state manager's Interaction
 * value. Two text objects made once in the constructor are filled with Title and Passage at step
 * 0, then styled, placed and made visible at step 1. Step 2 does nothing, step 3 passes the
 * OnPassageShown connection to FinishModule, and any other value calls RepeatInteraction.
 */
using System;
using QuaviTix;
using ValneRex;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel.FluentReader
{
    class DisplayPassageModule: BaseMultiStateActivityModule
    {        
        public string Title { get; set; }
        /// <summary>
        /// Extra vertical gap between the bottom of the title and the top of the passage; it is
        /// used only when Title is non-empty.
        /// </summary>
        public int TitleBuffer { get; set; }
        public string Passage { get; set; }
        public double PassageFontSize { get; set; }
        public double TitleFontSize { get; set; }
        public Point PassageLoc { get; set; }
        public int PassageZIndex { get; set; }
        /// <summary>
        /// A value of zero or less leaves the passage text's own width unchanged.
        /// </summary>
        public double PassageWidth { get; set; }
        public Color PassageColor { get; set; }
        private readonly IText _titleTxt;
        private readonly IText _passageTxt;

        public IActivityModule OnPassageShown
        {
            get { return this.Connections["OnPassageShown"]; }

            set { this.Connections["OnPassageShown"] = value; }
        }

        public DisplayPassageModule(IStateManager stateManager, IAudioManager audioManager, 
            ITimeOutManager timeoutManager, INavBar navbar, ITextFactory textFactory)
            : base(stateManager, audioManager, timeoutManager, navbar)
        {
            Passage = "";
            Title = "";
            PassageFontSize = 24;
            PassageLoc = Point.Origin;
            PassageZIndex = 1;
            PassageWidth = 0;
            PassageColor = Colors.Black;

            // Both text objects start with empty text; their real contents are set at interaction
            // 0.
            _passageTxt = textFactory.Create(Passage, null);

            Title = "";
            _titleTxt = textFactory.Create(Title, null);
        }

        protected override void InternalRun()
        {
            switch (_stateManager.Interaction)
            {
                case 0:
                    _passageTxt.SetText(Passage);
                    _titleTxt.SetText(Title);
                    break;
                case 1:
                    // A null or empty Title skips all title styling, and the passage then sits
                    // exactly at PassageLoc.
                    bool titleExists = !String.IsNullOrEmpty(Title);
                    if (titleExists)
                    {
                        _titleTxt.FontFamily = FontFamily.Times;
                        // The title takes PassageLoc itself, and the passage is pushed below it.
                        _titleTxt.Location = PassageLoc;
                        _titleTxt.FontSize = TitleFontSize;
                        _titleTxt.SetColor(PassageColor);
                        _titleTxt.Visible = true;
                        _titleTxt.ZIndex = PassageZIndex;
                    }

                    _passageTxt.FontFamily = FontFamily.Arial;
                    _passageTxt.FontSize = PassageFontSize;
                    _passageTxt.SetColor(PassageColor);                    
                    if (PassageWidth > 0)
                    {
                        _passageTxt.Width = PassageWidth;
                    }
                    _passageTxt.Location = PassageLoc;
                    // With PassageLoc.Y 100, a title height of 30 and TitleBuffer 10, the passage
                    // Y becomes 140.
                    _passageTxt.Y += (titleExists ? (_titleTxt.Height + TitleBuffer) : 0);
                    _passageTxt.Visible = true;
                    _passageTxt.ZIndex = PassageZIndex;
                    
                    break;
                // An empty step, so the module finishes only on the following interaction.
                case 2:
                    break;
                case 3:
                    FinishModule(OnPassageShown);
                    break;
                default:
                    _stateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
