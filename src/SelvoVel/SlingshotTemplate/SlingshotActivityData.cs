/*
 * Holds the settings for one slingshot activity as plain settable properties. The data provider
 * fills them from the activity JSON, reading the generic keys at its top level and the slingshot
 * keys inside its nested component.
 */
using ValneRex.Framework;
using QuaviTix;

namespace SelvoVel.SlingshotTemplate
{
    /// <summary>
    /// No property is validated. A key missing from the JSON arrives as its type's default, except
    /// for the few keys the provider gives defaults of their own.
    /// </summary>
    public class SlingshotActivityData
    {
        public CommonTemplateActivityData CommonTemplateActivityData { get; set; }


        // AwardImage properties
        public string[] SkinNames { get; set; }


        // Slingshot properties
        //      Projectile
        public Point ProjectileStartLoc { get; set; }
        public Point SlingshotLocation { get; set; }

        //      Target
        public Rect AimArea { get; set; }
        public int TracerNum { get; set; }
        public Point TracerStartOffset { get; set; }

        // Pull / Move
        public double ProjectileShrink { get; set; }
        public double ProjectileGrow { get; set; }
        public double TracerShrink { get; set; }
        public int PullDistance { get; set; }
        public int PullTime { get; set; }
        public int ReleaseDelayTime { get; set; }
        public int AirTime { get; set; }
        public bool ProjectileFalls { get; set; }
        public bool ProjectileDisappears { get; set; }
        public int FallTime { get; set; }


        // WordBox Properties
        public Point[] TargetLocs { get; set; }
        public string[] BeforeHitSprites { get; set; }
        public string[] AfterHitSprites { get; set; }
        public bool AnimatedHit { get; set; }
        public string[] WordBoxSprites { get; set; }
        public string ProjectileSprite { get; set; }
        public string TracerSprite { get; set; }
        public Point IconOffset { get; set; }
        public Point WordBoxOffset { get; set; }
        public Point TextOffset { get; set; }
        /// <summary>
        /// When the JSON has no textWidth, the provider stores -1 here rather than 0.
        /// </summary>
        public double TextWidth { get; set; }

        // Hit / Miss
        public Point HitPoint { get; set; }
        public Point[] MissPoints { get; set; }


        // Question max size
        public int QuestionFontSize { get; set; }
        public Color QuestionColor { get; set; }
        public Point QuestionLocation { get; set; }
        public double QuestionWidth { get; set; }
        public Point QuestionGraphicLocation { get; set; }


        public int MaxIncorrects { get; set; }
        public bool RandomizeTargets { get; set; }


        public GraphicData[] DecorationGraphicData { get; set; }

        /// <summary>
        /// The provider uses "background" when backgroundName is absent.
        /// </summary>
        public string BackgroundName { get; set; }
        public string SlingshotBackName { get; set; }
        public string SlingshotReleaseName { get; set; }

        public string HighlightSuffix { get; set; }

        /// <summary>
        /// Starts with an empty common data object so the property is not null before the provider
        /// replaces it with the one from its common data provider.
        /// </summary>
        public SlingshotActivityData()
        {
            CommonTemplateActivityData = new Interface.Framework.CommonTemplateActivityData();
        }
    }
}
