/*
 * A scalable, disposable book item with highlight and flashing states and read-only flags for
 * each.
 */
using System;
using ValneRex.Event;
using ValneRex.Sprites;
namespace ValneRex.Components
{
	public interface ISpriteBookItem: IBookItem, IScalable, IDisposable
	{
		bool IsFlashing { get; }
		bool IsHighlighted { get; }
		void Highlight();
		void StartFlashing();
		void StopFlashing();
		void Unhighlight();
	}
}
