/*
 * Wraps a pressable graphic made of up, rollover and down images, all loaded from a media set by a
 * name prefix, and forwards releases as a click event. The constructor queues all three downloads
 * on the state manager and attaches the rollover and down images to the up image. Pressing shows
 * the down image; releasing hides it unless the prefix is "Record", then raises ButtonClickEvent.
 */
using System;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Event;
using Point = QuaviTix.Point;

namespace SelvoVel.DecodableBooks
{
	public class RecordButton : IDisposable
	{
		public IGraphic Button;
		public IGraphic ButtonDown;
		EventHandler _buttonClickEvent;

		public bool Visible { get { return Button.Visible; } set { Button.Visible = value; } }

		public event EventHandler ButtonClickEvent
		{
			add
			{
				_buttonClickEvent += value;
			}

			remove
			{
				_buttonClickEvent -= value;
			}
		}

		public RecordButton(IGraphicFactory graphicFactory, IStateManager stateManager, IMediaSet mediaSet, string mediaPrefix, Point location, Point rolloverOffset, ISprite parent)
		{
			Button = graphicFactory.Create(mediaSet, mediaPrefix + "_Up", parent);
			Button.HighlightSprite = graphicFactory.Create(mediaSet, mediaPrefix + "_Rollover", Button);
			ButtonDown = graphicFactory.Create(mediaSet, mediaPrefix + "_Down", Button);
			stateManager.WaitFor(Button.Download());
			stateManager.WaitFor(((IGraphic)Button.HighlightSprite).Download());
			stateManager.WaitFor(ButtonDown.Download());

			Button.Location = location;
			Button.HighlightSprite.Location = rolloverOffset;
			ButtonDown.Location = Point.Origin;
			ButtonDown.Visible = false;

			Button.PressBegan += delegate
			{
				ButtonDown.Visible = true;
			};
			Button.PressEnded += (s, e) =>
			{
				// The Record button keeps its down image after release; RecordButtonPanel.SetState
				// hides it when recording finishes.
				if(mediaPrefix != "Record")
				{
				ButtonDown.Visible = false;
				}
				_buttonClickEvent.RaiseEvent(s, e);
			};
		}

		public bool IsEnabled()
		{
			return Button.IsEnabled;
		}

		/// <summary>
		/// Enable and Disable both hide the down image first, so a button changed while drawn
		/// pressed does not stay pressed.
		/// </summary>
		public void Enable()
		{
			ButtonDown.Visible = false;
			Button.Enable();
			Ungray();
		}

		public void Disable()
		{
			ButtonDown.Visible = false;
			Button.Disable();
			Gray();
		}

		public void Gray()
		{
			Button.Gray();
		}

		public void Ungray()
		{
			Button.Ungray();
		}

		public void Highlight()
		{
			Button.Highlight();
		}

		public void Unhighlight()
		{
			Button.Unhighlight();
		}

		public void ShowDownState()
		{
			ButtonDown.Visible = true;
		}

		public void Dispose()
		{
			Button.Dispose();
			ButtonDown.Dispose();
			_buttonClickEvent = null;
		}
	}
}
