/*
 * Runs one activity item through a download-then-play lifecycle, driven by repeated Update calls.
 * DownloadMedia asks the subclass for wait events through CreateMedia and wraps them in a
 * ConsolidatedWaitEvent. Start then arms the state machine, which waits for that event to finish,
 * calls SetupMedia and StartMedia, and polls HasAllMediaFinishedPlaying. After that it calls
 * ResetWait and raises the completion handler. Subclasses supply media creation, playback checks
 * and interruption, and ResetActionState returns the item to None so Start can run it again.
 */
using System;
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Media;
using QuaviTix.Extensions;

namespace SelvoVel.ActivityTemplates
{
		public abstract class CommonTemplateItem : ComponentBase, ICommonTemplateItem, IInterruptible
		{
				public enum ActionStates
				{
						None,
						ReadyToStart,
						WaitingForMedia,
						Play,
						Playing,
						Finished,
						ReadyToDispose,
				}

				//--------------------------------------------------
				//Public Prorperties
				//--------------------------------------------------
				public EventHandler CompletedActionEventHandler {
						get {
								return _completedActionEventHandler;
						}
						// Appends with += instead of replacing, so assigning the same handler
						// twice subscribes it twice, and assigning null leaves existing
						// subscribers in place.
						set {
								_completedActionEventHandler += value;
						}
				}

				public EventHandler EnableUserInputEventHandler {
						get {
							return _enableUserInputEventHandler;
						}
						set {
							_enableUserInputEventHandler += value;
						}
				}

				public EventHandler DisableUserInputEventHandler {
						get {
							return _disableUserInputEventHandler;
						}
						set {
							_disableUserInputEventHandler += value;
						}
				}

				//--------------------------------------------------
				//Protected Properties
				//--------------------------------------------------
				protected ActionStates ForTest_ActionState {
						get {
								return _actionState;
						}
				}
						
				//--------------------------------------------------
				//Interface
				//--------------------------------------------------
				public CommonTemplateItem(GameObjectBase gameObject,
				                          IMediaSet mediaSet,
				                          IGraphicFactory graphicFactory,
				                          IVideoFactory videoFactory,
				                          IAudioFactory audioFactory,
				                          IAudioManager audioManager,
				                          IRectangleFactory rectangleFactory,
				                          ITextFactory textFactory,
				                          IDateTime dateTime,
				                          IAnimationFactory animationFactory,
				                          IActivityTimerFactory activityTimerFactory) : base(gameObject)
				{
						MediaSet = mediaSet;
						GraphicFactory = graphicFactory;
						VideoFactory = videoFactory;
						AudioFactory = audioFactory;
						AudioManager = audioManager;
						TextFactory = textFactory;
						RectangleFactory = rectangleFactory;
						DateTime = dateTime;
						AnimationFactory = animationFactory;
						ActivityTimerFactory = activityTimerFactory;
				}


				/// <summary>
				/// Acts only from None, so calls made while the item is waiting, playing or
				/// finished are ignored. It throws if DownloadMedia has not yet created the wait
				/// event. The immediate Update means an item whose media is already downloaded
				/// reaches Playing within this call.
				/// </summary>
				public void Start()
				{
						if(_actionState == ActionStates.None)
						{
								if(_consolidatedWaitEvent == null)
								{
										throw new NotSupportedException("We need to download media before starting this action.");
								}
								_actionState = ActionStates.ReadyToStart;
								Update();
						}
				}

				public ConsolidatedWaitEvent DownloadMedia()
				{
						List<WaitEvent> temp = CreateMedia();
						_consolidatedWaitEvent = new ConsolidatedWaitEvent(temp);
						return _consolidatedWaitEvent;
				}

				//--------------------------------------------------
				//Media methods
				//--------------------------------------------------
				public abstract List<WaitEvent> CreateMedia();
				public abstract void SetupMedia();
				public abstract void StartMedia();
				public abstract bool HasAllMediaFinishedPlaying();
				public abstract void ResetWait();



				protected override void Update()
				{
						if(_actionState == ActionStates.None || _actionState == ActionStates.ReadyToDispose)
						{
								return;
						}

						// Skips WaitingForMedia when downloads are already done, and the switch
						// below then handles Play in this same call. For example, calling Start
						// after the event finishes goes ReadyToStart, then Play, then Playing in
						// one Update.
						if(_actionState == ActionStates.ReadyToStart && IsMediaDownloaded())
						{
								_actionState = ActionStates.Play;
						}

						switch(_actionState)
						{
								case ActionStates.ReadyToStart:
										_actionState = ActionStates.WaitingForMedia;
										break;

								case ActionStates.WaitingForMedia:

										if(IsMediaDownloaded())
										{
												_actionState = ActionStates.Play;
												// Re-enters Update so the Play case runs at once
												// instead of on the next tick.
												Update();
										}

										break;

								case ActionStates.Play:

										// The flag is cleared after the first pass and never set
										// back to true. After ResetActionState and a second Start,
										// the item goes straight to Playing without calling
										// SetupMedia or StartMedia again.
										if(_mediaSetupNeeded)
										{
												SetupMedia();
												StartMedia();
										}
										_mediaSetupNeeded = false;

										_actionState = ActionStates.Playing;

										break;

								case ActionStates.Playing:

									if(HasAllMediaFinishedPlaying())
									{
											_actionState = ActionStates.Finished;
									}

										break;

								case ActionStates.Finished:

										// ResetWait runs before the completion event is raised,
										// and the state then moves to ReadyToDispose, after which
										// Update returns early.
										ResetWait();

										if(_completedActionEventHandler != null)
										{
												_completedActionEventHandler.RaiseEvent(this, EventArgs.Empty);
										}

									_actionState = ActionStates.ReadyToDispose;

										break;
						}
				}

				//--------------------------------------------------
				//IInterruptible implementation
				//--------------------------------------------------
				public abstract void Interrupt();

				/// <summary>
				/// True only while Playing; subclasses can widen or narrow this.
				/// </summary>
				protected virtual bool CanBeInterrupted()
				{
						return _actionState == ActionStates.Playing;
				}

				/// <summary>
				/// Returns to None so Start will accept the item again; the downloaded wait event
				/// and the media-setup flag are left as they are.
				/// </summary>
				protected void ResetActionState()
				{
						_actionState = ActionStates.None;
				}
						
				//--------------------------------------------------
				//Private methods
				//--------------------------------------------------
				private bool IsMediaDownloaded()
				{
						// False before DownloadMedia is called and after Dispose clears the event.
						return _consolidatedWaitEvent != null && _consolidatedWaitEvent.IsFinished;
				}
						
				//--------------------------------------------------
				//IDispose Implementation
				//--------------------------------------------------
				public override void Dispose()
				{
						// Drops the completion subscribers and the wait event, but leaves the
						// action state unchanged.
						if(_completedActionEventHandler != null)
						{
								_completedActionEventHandler = null;
						}

						if(_consolidatedWaitEvent != null)
						{
								_consolidatedWaitEvent = null;
						}

						base.Dispose();
				}

				//--------------------------------------------------
				//Protected Member Variables
				//--------------------------------------------------
				protected IMediaSet MediaSet;

				protected IGraphicFactory GraphicFactory;
				protected IVideoFactory VideoFactory;
				protected IAudioFactory AudioFactory;
				protected IAudioManager AudioManager;
				protected IRectangleFactory RectangleFactory;
				protected ITextFactory TextFactory;
				protected IDateTime DateTime;
				protected IAnimationFactory AnimationFactory;
				protected IActivityTimerFactory ActivityTimerFactory;

				/// <summary>
				/// Subclasses raise these directly; the public properties only ever add subscribers
				/// to them.
				/// </summary>
				protected EventHandler _enableUserInputEventHandler;
				protected EventHandler _disableUserInputEventHandler;

				//--------------------------------------------------
				//Private Member Variables
				//--------------------------------------------------
				private bool _mediaSetupNeeded = true;
				/// <summary>
				/// Set by DownloadMedia; Start requires it, and IsMediaDownloaded reads its
				/// IsFinished flag.
				/// </summary>
				private ConsolidatedWaitEvent _consolidatedWaitEvent;
				/// <summary>
				/// Advanced only by Start, Update and ResetActionState; ReadyToDispose is terminal
				/// until a reset.
				/// </summary>
				private ActionStates _actionState = ActionStates.None;
				private EventHandler _completedActionEventHandler;
		}
}
