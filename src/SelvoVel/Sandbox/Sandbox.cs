/*
 * A hidden activity whose one state shows a title screen, waits on Delay(700), and opens input. It
 * then releases the title screen, grants orange booster bits, and calls LetsGo. Each case runs one
 * step of the sequence, and the default case repeats the interaction.
 */
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Enum;

namespace SelvoVel.Sandbox
{
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Hidden)]
	[ProductFeature(Product.All)]
	public class Sandbox : Activity
	{
		private IGraphic _titleScreen;

		public Sandbox(ActivityDependencies dependencies) : base(dependencies) { }

		[State(1)]
		public void State1()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_titleScreen = InitializeGraphic("title_screen");
					break;
				case 1:
					_titleScreen.Location = new Point(0,0);
					StateManager.WaitFor(Delay(700));
					EnableUserInput(15000, false);
					break;
				case 2:
					_titleScreen.Dispose();
					break;
                case 3:
                    // Six AddBoosterBit calls each add one orange bit, followed by a single
                    // AddOrangeBoosterBit call with 6003.
                    RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                    RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                    RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                    RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                    RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                    RewardManager.AddBoosterBit(BoosterBitColor.Orange);
                    RewardManager.AddOrangeBoosterBit(6003);
                    break;
                case 4:
                    // Once LetsGo has run, any later interaction falls to the default case and is
                    // repeated.
                    LetsGo();
                    break;
				default:
					StateManager.RepeatInteraction();
					break;

			}
		}
	}
}
