/*
 * Builds a vertical column of recording controls: Record at the given location, then Stop, Play
 * and an optional Replay, each yOffset further down. Their enabled, grayed and pressed looks
 * follow a RecordPanelState. SetState is the main entry point: it remembers the previous state for
 * a one-step revert and applies a fixed set of button changes for each state. Enable, Disable,
 * Visible and Dispose act on each button that exists.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Event;

namespace SelvoVel.DecodableBooks
{
	public class RecordButtonPanel : IDisposable
	{
		public RecordButton Play;
		public RecordButton Stop;
		public RecordButton Record;
		public RecordButton Replay;
		private RecordPanelState _state;
		private RecordPanelState _lastState;
		private bool useReplayButton;
		private bool _visible;

		/// <summary>
		/// A new list is built on each read and holds Replay only when it was created, so loops
		/// never reach a null Replay.
		/// </summary>
		IEnumerable<RecordButton> Buttons
		{
			get
			{
				return useReplayButton? new List<RecordButton> { Play, Stop, Record, Replay } :
					new List<RecordButton> { Play, Stop, Record };
			}
		}
		
		public RecordButtonPanel(IGraphicFactory graphicFactory, IStateManager stateManager, IMediaSet mediaSet, 
		Point location, Point rolloverOffset, ISprite parent, int yOffset, bool replayButton = true)
		{
			useReplayButton = replayButton;
			Record = new RecordButton(graphicFactory, stateManager, mediaSet, "Record", new Point(location.X, location.Y), rolloverOffset, parent);
			Stop = new RecordButton(graphicFactory, stateManager, mediaSet, "Stop", new Point(location.X, location.Y + yOffset), rolloverOffset, parent);
			Play = new RecordButton(graphicFactory, stateManager, mediaSet, "Play", new Point(location.X, location.Y + (2 * yOffset)), rolloverOffset, parent);
			if(useReplayButton) Replay = new RecordButton(graphicFactory, stateManager, mediaSet, "Replay", new Point(location.X, location.Y + (3 * yOffset)), rolloverOffset, parent);

			// At first only Record, and Replay when present, can be used.
			Stop.Disable();
			Play.Disable();
		}
		
		/// <summary>
		/// Only one previous state is kept. After A and then Busy, reverting returns to A;
		/// reverting again returns to Busy, because SetState recorded Busy as the last state.
		/// </summary>
		public void RevertToLastState()
		{
			SetState(_lastState);
		}

		public RecordPanelState GetState()
		{
			return _state;
		}

		public void SetState(RecordPanelState state)
		{
			_lastState = _state;
			_state = state;
			switch(_state)
			{
				// While recording, Stop is the only enabled button and Record stays drawn pressed.
				case RecordPanelState.Recording:
					Disable();
					Record.ButtonDown.Visible = true;
					Stop.Enable();
					Stop.Ungray();
					break;
				// Enables every button except Stop.
				case RecordPanelState.RecordingFinished:
					Record.ButtonDown.Visible = false;
					Enable();
					Stop.Disable();
					break;
				case RecordPanelState.Busy:
					Disable();
					break;
				// Any other state leaves only Record and Replay enabled; Play stays disabled.
				default:
					Disable();
					Record.Enable();
					Record.Ungray();
					if (useReplayButton)
					{
						Replay.Enable();
						Replay.Ungray();
					}
					break;
			}
		}

		public void Enable()
		{
			foreach(RecordButton button in Buttons)
			{
				button.Ungray();
				button.Enable();
			}
		}
		
		public void Disable()
		{
			foreach(RecordButton button in Buttons)
			{
				button.Gray();
				button.Disable();
			}
		}

		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				foreach(RecordButton btn in Buttons)
				{
					btn.Visible = value;
				}
			}
		}

		public void Dispose()
		{
			foreach(RecordButton button in Buttons)
			{
				button.Dispose();
			}
		}
	}
}
