/*
 * Extends the compare-contrast passage player so that, when there is more than one passage, the
 * reader must open the second one before moving on. Initialize downloads a reminder audio only for
 * more than one passage. SetUp then hooks the reminder's start so the passage-2 button flashes.
 * MoveOnButton replays the reminder until that button has been pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
	class ReadPassagePlayer : PassageComprehensionCompareContrast
	{
		/// <summary>
		/// Set when the passage-2 button is pressed and never cleared.
		/// </summary>
		private bool _pressedButton2;
		private IAudio _makeSureToRead;

		public ReadPassagePlayer(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies, scrollPaneFactory)
		{
			UnitTestPassageComp = true;
		}

		public override WaitEvent[] Initialize()
		{
			var events = new List<WaitEvent>(base.Initialize());

			if(ThePassages.Count > 1)
			{
				_makeSureToRead = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_readboth_illustration", GetAudioTypeByAudioName("PPT_instruction_readboth_illustration"));
				events.Add(_makeSureToRead.Download());
			}

			return events.ToArray();
		}

		public override void SetUp()
		{
			base.SetUp();
			// This matches the Initialize condition, because _makeSureToRead exists only when
			// there are several passages.
			if(ThePassages.Count > 1)
				_makeSureToRead.Started += OnMakeSureToReadStarted;
		}

		public override void Dispose()
		{
			if (ThePassages.Count > 1)
				_makeSureToRead.Started -= OnMakeSureToReadStarted;
			base.Dispose();
		}

		public override void MoveOnButton(Action baseMoveOn)
		{
			// The gate counts ScrollPanes, while the audio setup counts ThePassages.
			if (ScrollPanes.Count > 1)
			{
				if (_pressedButton2)
				{
					NavBar.DisableButton(NavBarButton.MoveOn, true);
					FireAnswered(this, new System.EventArgs());
				}
				else
					AudioManager.Play(_makeSureToRead, false);
			}
			else
			{
				NavBar.DisableButton(NavBarButton.MoveOn, true);
				FireAnswered(this, new System.EventArgs());
			}
		}

		public override void SwitchPassageButtonPressed(object sender, PressEventArgs pressEventArgs)
		{
			var button = (IButtonSprite) sender;
			// This is a reference comparison to the passage-2 button. The base class still
			// performs the switch for every button.
			if(button == _passage2Button)
			{
				_passage2Button.StopFlashing();
				_pressedButton2 = true;
			}
			base.SwitchPassageButtonPressed(sender, pressEventArgs);
		}

		private void OnMakeSureToReadStarted(object sender, AudioEventArgs args)
		{
			_passage2Button.StartFlashing();
		}
	}
}
