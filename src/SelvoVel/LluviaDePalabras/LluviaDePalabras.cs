/*
 * Sets up a falling-words variant of the inherited word game. The constructor loads media from
 * another set, and SetUp fixes the word counts, speeds and five lanes. The two initializers then
 * pick one of three themes from DataSet modulo 3. In each lane the start and end points share an X
 * value, so objects fall straight down.
 */
namespace SelvoVel.LluviaDePalabras {
	using ValneRex.Attributes;
	using QuaviTix;
	using ValneRex.Sprites;
	using ValneRex.Enum;
	using ValneRex.Event;
	using SelvoVel.JuegoDePalabras;
	using ValneRex.Factory;

    [ActivityVisibilityAttribute(ReleaseLevel.PublicBeta)]
	[ProductFeature(Product.Lanvania)]
    public class LluviaDePalabras
		: JuegoDePalabras {
		
		public LluviaDePalabras(ActivityDependencies dependencies, 
			IProgressTimerFactory progressTimerFactory,
			ISpanishRewardScreenFactory rewardFactory) 
			: base(dependencies, progressTimerFactory, rewardFactory) {
			this.RewardFactory = rewardFactory;
            // Passes the loading of the "JuegoDePalabras" media set to the state manager's
            // WaitFor.
            this.StateManager.WaitFor(this.AddMediaFromAnotherMediaSet("JuegoDePalabras",true));

		}
		protected override void SetUp() {
			this.NumCopiesOfWords = 7;
			this.NumExtraCorrectAnswers = 2;
			this.TextYValue = -282;
			this.FontSize = 40;
            this.TopSpeed = 700;
			this.MinSpeed = 900;
            this.MovingObjectRate = 15;
            this.SpeedUpRate = 55;
            this.SpeedRange = 100;

			// The five lanes sit 150 units apart, from X -10 to 590, and run from Y -320 down to Y
			// 600.
			this.StartingPoints = new Point[] {
				new Point(-10, -320),
				new Point(140, -320),
				new Point(290, -320),
				new Point(440, -320),
				new Point(590, -320)
			};
			this.EndingPoints = new Point[] {
				new Point(-10, 600),
				new Point(140, 600),
				new Point(290, 600),
				new Point(440, 600),
				new Point(590, 600)
			};
		}
		
		protected override void InitializeMovingObjectBackgrounds() {
			// For example, DataSet 4 gives 4 % 3 == 1, so raindrops with offset 75. DataSet 5
			// gives stars, and DataSet 6 gives balloons. A negative DataSet such as -1 gives a
			// remainder of -1, which also falls through to balloons.
			if(this.DataSet % 3 == 1) {
				this.MovingObjectBackgrounds = new string[] {"falling_raindrop"};
				this.YForegroundOffset = 75;
			}
			else if(this.DataSet % 3 == 2)
			{
				this.MovingObjectBackgrounds = new string[] {"falling_star"};
				this.YForegroundOffset = 150;
			}
			else
			{
                this.MovingObjectBackgrounds = new string[] { "falling_balloon" };
                this.YForegroundOffset = 25;
			}
		}

        protected override void InitializeBackgroundGraphics() {
            // Uses the same modulo test as the moving objects, so the background matches their
            // theme.
            if (this.DataSet % 3 == 1)
            {
				this.Background = this.InitializeGraphic("background_rain",	null, false, true);
            }
            else if (this.DataSet % 3 == 2)
            {
				this.Background = this.InitializeGraphic("background_star",	null, false, true);
            }
            else
            {
				this.Background = this.InitializeGraphic("background_balloon",	null, false, true);
            }

            // The banner is loaded for every theme.
            this.Textbox = this.InitializeGraphic("banner", null, false, true);

		}	
	}
}
