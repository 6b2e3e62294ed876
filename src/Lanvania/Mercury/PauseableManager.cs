/*
 * Forwards Pause and Unpause to every registered pauseable in registration order. Registration
 * keeps no set, so an object registered twice is paused twice, and entries are never removed.
 */
using System.Collections.Generic;

namespace Lanvania.Mercury
{
	public class PauseableManager : IPauseableManager
	{
		private List<IPauseable> _pauseables;

		public PauseableManager()
		{
			_pauseables = new List<IPauseable>();
		}

		public void Register(IPauseable pauseable)
		{
			_pauseables.Add(pauseable);
		}

		public virtual void Pause()
		{
			for (int i = 0; i < _pauseables.Count; i++)
			{
				_pauseables[i].Pause();
			}
		}

		public virtual void Unpause()
		{
			for (int i = 0; i < _pauseables.Count; i++)
			{
				_pauseables[i].Unpause();
			}
		}
	}
}
