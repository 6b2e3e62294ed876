/*
 * Pairs a top and a bottom graphic with a replaceable detector and exposes hidden objects; must be
 * disposed.
 */
using ValneRex.Sprites;
using QuaviTix;
using System;
using System.Collections.Generic;

namespace ValneRex.Components.HiddenObjectsComponent
{
	
	public interface IHiddenObjectScreen: IDisposable
	{	
		IGraphic TopScreen { get; }

		IGraphic BottomScreen { get; }	

		IHiddenObjectDetector Detector { get; set; }

		IEnumerable<IHiddenObject> HiddenObjects { get; }
	}
}
