using System;
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// Declares the media steps of an interruptible template item: download, create, set up and
    /// start media, plus a check that all media finished playing. Callers set handlers for
    /// completion and for enabling or disabling user input.
    /// </summary>
    public interface ICommonTemplateItem : IInterruptible
    {
        void Start();
        /// <summary>
        /// Download returns one ConsolidatedWaitEvent, while CreateMedia returns a list of separate
        /// WaitEvents.
        /// </summary>
        ConsolidatedWaitEvent DownloadMedia();
    	List<WaitEvent> CreateMedia();
        void SetupMedia();
        void StartMedia();
    	bool HasAllMediaFinishedPlaying();
        void ResetWait();

        EventHandler CompletedActionEventHandler { get; set; }
        EventHandler EnableUserInputEventHandler { get; set; }
        EventHandler DisableUserInputEventHandler { get; set; }
    }
}
