/*
 * Creates one Button per data entry. It subscribes to each button's press events and re-raises
 * them under its own names: began becomes ButtonSelected, moved becomes ButtonMoved, ended becomes
 * ButtonDropped and pressed becomes ButtonPressed, with the Button kept as sender. The button
 * whose press began last is remembered as CurrentButton, and DisableAndGray spares it. The bulk
 * enable, gray, flash and ButtonsLeft methods index buttons 0–5 only, so they need at least six
 * buttons and ignore any extras. Show and Download cover the whole list.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Manager;

namespace SelvoVel.StoryCircles
{
	public class Buttons
	{
		private readonly List<Button> _buttons;

		private EventHandler<PressEventArgs> _buttonSelected;
		public event EventHandler<PressEventArgs> ButtonSelected
		{
			add { _buttonSelected += value; }
			remove { _buttonSelected -= value; }
		}

		private EventHandler<PressEventArgs> _buttonMoved;
		public event EventHandler<PressEventArgs> ButtonMoved
		{
			add { _buttonMoved += value; }
			remove { _buttonMoved -= value; }
		}
		private EventHandler<PressEventArgs> _buttonDropped;
		public event EventHandler<PressEventArgs> ButtonDropped
		{
			add { _buttonDropped += value; }
			remove { _buttonDropped -= value; }
		}

		private EventHandler<PressEventArgs> _buttonPressed;
		public event EventHandler<PressEventArgs> ButtonPressed
		{
			add { _buttonPressed += value; }
			remove { _buttonPressed -= value; }
		}
		public List<Button> ButtonsList
		{
			get { return _buttons; }
		}


		public Buttons(List<StoryCirclesButtonData> storyCirclesButtonData, IMediaSet mediaSet,
			IGraphicFactory graphicFactory, IAudioFactory audioFactory, ITextFactory textFactory)
		{
			_buttons = new List<Button>();
			// Passing i gives each button the audio name "button" + (i + 1).
			for (var i = 0; i < storyCirclesButtonData.Count; i++)
			{
				var buttonData = storyCirclesButtonData[i];

				var newButton = new Button(mediaSet, graphicFactory, audioFactory, textFactory, buttonData, i);
				newButton.ButtonPressBegan += NewButtonOnButtonPressBegan;
				newButton.ButtonPressMoved += NewButtonOnButtonPressMoved;
				newButton.ButtonPressEnded += NewButtonOnButtonPressEnded;
				newButton.ButtonPressed += NewButtonOnButtonPressed;

				_buttons.Add(newButton);
			}
		}

		private void NewButtonOnButtonPressed(object sender, PressEventArgs eventArgs)
		{
			_buttonPressed.RaiseEvent(sender, eventArgs);
		}

		private void NewButtonOnButtonPressMoved(object sender, PressEventArgs eventArgs)
		{
			_buttonMoved.RaiseEvent(sender, eventArgs);
		}

		private void NewButtonOnButtonPressEnded(object sender, PressEventArgs eventArgs)
		{
			_buttonDropped.RaiseEvent(sender, eventArgs);
		}

		/// <summary>
		/// CurrentButton is set before the event is raised, so ButtonSelected handlers can already
		/// read it. The cast holds because Button raises with itself as sender.
		/// </summary>
		private void NewButtonOnButtonPressBegan(object sender, PressEventArgs eventArgs)
		{
			CurrentButton = (Button) sender;
			_buttonSelected.RaiseEvent(sender, eventArgs);
		}

		private Button currentButton;

		public Button CurrentButton
		{
            get { return currentButton; }
            set { currentButton = value; }
		}

		public void Show()
		{
			foreach (Button b in _buttons)
				b.Show();
		}

		public void EnableAndUngray()
		{
			// Fixed count of six; fewer buttons throw ArgumentOutOfRangeException.
			for (var i = 0; i < 6; i++)
			{
				if (!_buttons[i].IsInDiagram)
					_buttons[i].EnableAndUngray();
			}
		}

		public void DisableAndGray()
		{
			for (var i = 0; i < 6; i++)
			{
				// The current button is left active so the one being dragged is not grayed.
				if (!_buttons[i].IsInDiagram && _buttons[i] != CurrentButton)
					_buttons[i].DisableAndGray();
			}
		}

		public void StartFlashing()
		{
			for (var i = 0; i < 6; i++)
			{
				// IsGray changes only through Button.Gray and Button.Ungray, so buttons grayed by
				// DisableAndGray still pass this check.
				if (!_buttons[i].IsGray && !_buttons[i].IsInDiagram)
					_buttons[i].StartFlashing();
			}
		}

		public void StopFlashing()
		{
			for (var i = 0; i < 6; i++)
			{
				if (!_buttons[i].IsGray && !_buttons[i].IsInDiagram)
					_buttons[i].StopFlashing();
			}
		}

		/// <summary>
		/// Returns true as soon as any of the first six buttons is not in the diagram, and false
		/// when all six are placed.
		/// </summary>
		public bool ButtonsLeft()
		{
			for (var i = 0; i < 6; i++)
			{
				if (!_buttons[i].IsInDiagram)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Flattens two wait events per button: six buttons give twelve.
		/// </summary>
		public WaitEvent[] Download()
		{
			var downloadWaitEvents = new List<WaitEvent>();

			foreach (var button in _buttons)
				downloadWaitEvents.AddRange(button.Download());

			return downloadWaitEvents.ToArray();
		}
	}
}
