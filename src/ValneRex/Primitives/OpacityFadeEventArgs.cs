/*
 * Event data carrying the opacity reached at one fade update.
 */
using System;

namespace ValneRex.Primitives
{
	public class OpacityFadeEventArgs : EventArgs
	{
		public float CurrentOpacity;
	}
}
