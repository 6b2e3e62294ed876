/*
 * A movable detector graphic with detection and mask areas, which holds a set of hidden objects
 * and raises DetectorMoved.
 */
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Manager;
using System;
using System.Collections.Generic;

namespace ValneRex.Components.HiddenObjectsComponent
{
	public interface IHiddenObjectDetector
	{
		IGraphic DetectorGraphic { get; }

		Rect DetectionArea { get; }
		
		Rect MaskArea { get; }

		bool IsEnabled { get; set; }

		/// <summary>
		/// Jumped has no setter; EndJump is the member paired with it.
		/// </summary>
		bool Jumped { get; }

		void EndJump();

		Point Location { get; set; }

		/// <summary>
		/// LocationOffset is kept alongside Location.
		/// </summary>
		Point LocationOffset { get; set; }

		IEnumerable<IHiddenObject> HiddenObjects { get; }

		bool ShowDebugRect { get; set; }

		void Enable();
		
		void Disable();
        
		/// <summary>
		/// Objects are added one at a time and only cleared all at once.
		/// </summary>
		void AddHiddenObject(IHiddenObject o);

		void ClearHiddenObjects();
		
		event EventHandler<PressEventArgs> DetectorMoved;
	}
}
