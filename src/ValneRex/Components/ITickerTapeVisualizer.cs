/*
 * Can be enabled or disabled, and raises Stopped through an AudioSequenceEventHandler.
 */
using System;
using ValneRex.Event;

namespace ValneRex.Components
{
	public interface ITickerTapeVisualizer: IDisposable
	{	
		void Enable();
		void Disable();
		event AudioSequenceEventHandler Stopped;
	}
}
