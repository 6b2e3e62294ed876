/*
 * Carries the hidden-objects activity settings filled in by the data provider. The constructor
 * sets the defaults that remain whenever the configuration omits a key: empty location arrays,
 * font sizes of -1, black question text and fresh common template data.
 */
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.HiddenObjectsTemplate
{
    public class HiddenObjectsActivityData
    {
        public HiddenObjectDetectorData HiddenObjectDetectorData;

        public string TopScreenMediaName;
        public string BtmScreenMediaName;
        public string HintBtnMediaName;
        public Point HintBtnLocation;
        public int HintInterval;
        public HintType HintType;
        public string HintSpriteMediaName;
        public float HintOpacity;
        public int FadeTime;
        public int HintTime;
        public int QuestionTimeLimit;
        public int ForceCorrectTime;
        public Point[] HiddenObjectLocations;
        public Point[] FoundObjectLocations;
        public Point[] ReviewObjectLocations;
        public bool RandomizeLocations;
        public Point QuestionLocation;
        public int QuestionFontSize;
        public Color QuestionColor;
        public int ObjectFontSize;
        public Color ObjectTextColor;
        public bool OneDotPerScreen;

        public CommonTemplateActivityData CommonTemplateActivityData { get; set; }

        public HiddenObjectsActivityData()
        {
            CommonTemplateActivityData = new CommonTemplateActivityData();
            // Location arrays start empty rather than null, so code that counts or indexes them
            // works even when no locations were configured.
            HiddenObjectLocations = new Point[0];
            FoundObjectLocations = new Point[0];
            ReviewObjectLocations = new Point[0];
            // The value -1 remains whenever the configuration supplies no font size.
            QuestionFontSize = -1;
            ObjectFontSize = -1;
            QuestionColor = Colors.Black;
        }
    }
}
