/*
 * Wait conditions that a caller polls through IsFinished. Each variant reads the live state of
 * another object (a download, a page, a layout or a task) instead of storing its own. The
 * consolidated form combines several waits, and the empty form is finished at once. All the
 * Interrupt implementations shown do nothing.
 */
using System.Collections.Generic;
using System.Linq;

using QuaviTix;
using ValneRex.Framework;
using ValneRex.Sprites;
using QuaviTix.Tasks;
using ValneRex.Components;

namespace ValneRex.Event
{
	public abstract class WaitEvent : IInterruptible
	{
		public abstract bool IsFinished { get; }

		public abstract void Interrupt ();

		public class EmptyWaitEvent : WaitEvent
		{
			public override bool IsFinished { get { return true; } }

			public override void Interrupt() { }
		}
	}

	public class ConsolidatedWaitEvent : WaitEvent
	{
		private List<WaitEvent> _waitEvents;

		/// <summary>
		/// Keeps the caller's list itself, so items added or removed later change the result.
		/// </summary>
		public ConsolidatedWaitEvent(List<WaitEvent> waitEvents)
		{
			this._waitEvents = waitEvents;
		}

		public override bool IsFinished
		{
			// A null list counts as finished, and so does an empty one, since All over no items
			// returns true.
			get { return _waitEvents!=null?_waitEvents.All(w => w.IsFinished):true; }
		}

		public override void Interrupt ()
		{
		}
	}

	public class DownloadWaitEvent : WaitEvent
	{
		private readonly IDownloadable _downloadable;

		public bool IsDownloaded { get { return _downloadable.IsDownloaded; } }

		public DownloadWaitEvent(IDownloadable downloadable)
		{
			this._downloadable = downloadable;
		}

		public override bool IsFinished
		{
			get { return _downloadable.IsDownloaded; }
		}

		public override void Interrupt ()
		{
		}
	}

	public class DownloadPageWaitEvent : DownloadWaitEvent
	{
		private readonly IPage _page;

		/// <summary>
		/// Passes the page to the download base, but IsFinished here reads the page directly.
		/// </summary>
		public DownloadPageWaitEvent(IPage page) : base(page)
		{
			_page = page;
		}

		public override bool IsFinished
		{
			// A null page counts as finished. Otherwise the page must be both downloaded and laid
			// out, checked in that order.
			get {
				if (_page == null) return true;
				if (!_page.IsDownloaded) return false;
				if (!_page.IsLayedOut) return false;
				return true;
			}
		}

		public override void Interrupt ()
		{
		}
	}

	public class LayoutWaitEvent : WaitEvent
	{
		private readonly ILayoutRequired _layoutRequired;

		public bool IsLayoutCompleted { get { return _layoutRequired.IsLayoutCompleted; } }

		public LayoutWaitEvent(ILayoutRequired layoutRequired)
		{
			this._layoutRequired = layoutRequired;
		}

		public override bool IsFinished
		{
			get { return _layoutRequired.IsLayoutCompleted; }
		}

		public override void Interrupt ()
		{
		}
	}

	public class TaskWaitEvent<T> : WaitEvent
	{
		private readonly Task<T> _task;

		public T Value { get { return _task.Result; } }

		public TaskWaitEvent(Task<T> task)
		{
			this._task = task;
		}

		public TaskWaitEvent()
		{}

		public override bool IsFinished
		{
			get { return _task.IsCompleted; }
		}

		public override void Interrupt ()
		{
		}
	}

	public class TaskWaitEvent : WaitEvent
	{
		private readonly Task _task;

		public TaskWaitEvent(Task task)
		{
			this._task = task;
		}

		public override bool IsFinished
		{
			get { return _task.IsCompleted; }
		}

		public override void Interrupt ()
		{
		}
	}
}
