/*
 * A hidden object with a sprite, audio and text, a bounding box, hidden and enabled flags, and a
 * press event.
 */
using ValneRex.Sprites;
using QuaviTix;
using System;
using ValneRex.Event;
using ValneRex.Manager;

namespace ValneRex.Components.HiddenObjectsComponent
{
	public interface IHiddenObject: IDisposable
	{
		ISprite ObjectSprite { get; }

		IAudio ObjectAudio { get; }

		string ObjectText { get; }

		event EventHandler<PressEventArgs> ObjectPressed;
        
        bool IsPlaying { get; }

		Rect BoundingBox { get; }

		bool IsHidden { get; set; }

		bool IsEnabled { get; set; }

		/// <summary>
		/// Overload of IDisposable.Dispose that takes a disposeSprite flag.
		/// </summary>
		void Dispose(bool disposeSprite);
	}
}
