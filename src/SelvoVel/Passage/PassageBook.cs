/*
 * Base for a paged passage book. Subclasses supply initialization, event setup and each page-turn
 * step. PageTurn runs those steps in a fixed order from the CurrentRightPage index. Enable and
 * Disable switch a flag that IsEnabled reports.
 */
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	public abstract class PassageBook
	{
	    protected int CurrentRightPage;
		protected Activity Activity;
		protected bool Enabled;
		protected IAudio TitleAudio;
		protected List<IAudio> ParagraphAudios;

	    public bool IsInitialized { get; set; }
	    public virtual bool IsEnabled { get { return Enabled; } }

		protected PassageBook(Activity activity)
		{
			Activity = activity;
		}

        /// <summary>
        /// Returns null when there is no title audio, so callers must check before waiting.
        /// </summary>
        public virtual AudioWaitEvent PlayTitleAudio()
        {
            if (TitleAudio != null)
            {
                return Activity.AudioManager.Play(TitleAudio);
            }

            return null;
        }

        public abstract AudioWaitEvent PlayParagraphs();

        /// <summary>
        /// Hiding and the background update get the old index, which is only advanced afterwards,
        /// and the pages at the new index are then shown.
        /// </summary>
        public virtual void PageTurn(bool forward)
        {
	        HidePreviousPages(CurrentRightPage);
	        UpdateBackground(CurrentRightPage, forward);
	        UpdateCurrentRightPageIndex(forward);
	        ShowCurrentPages(CurrentRightPage);
        }

        public abstract void Initialize();

        public abstract void SetUpEvents(); 

	    protected abstract bool UpdateCurrentPageVisited();

        protected abstract void HidePreviousPages(int previousPage);

        protected abstract void UpdateCurrentRightPageIndex(bool forward);

        protected abstract void ShowCurrentPages(int currentPage);

        protected abstract void UpdateBackground(int previousPage, bool forward);

        public virtual void Enable()
        {
            Enabled = true;
        }

        public virtual void Disable()
        {
            Enabled = false;
        }
	}
}
