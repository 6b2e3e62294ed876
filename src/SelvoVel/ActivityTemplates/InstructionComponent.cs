/*
 * Plays a scripted sequence of instruction actions over a set of media. CreateMedia builds and
 * downloads the videos, graphics, audio bundles, texts and animations named by the InstructionSet,
 * SetupMedia lays them out, and HasAllMediaFinishedPlaying is then polled to run the script one
 * step at a time. Each action is sent by reflection to the public method whose name equals the
 * action's type name; that method reads _currentInstruction, does its work, may leave a WaitEvent
 * in _waitEvent that holds later polls, and calls CompleteAction to advance the index. Two lists
 * are kept, the current segment's actions and a timeout list with its own index, chosen by
 * _isTimeoutMode, which the InstructionSetSegment setter turns on and HaveAnotherAction,
 * ButtonPressed and InterruptTimeout turn off. An EnableButton step halts the main list until its
 * hitbox is pressed or its move-on timer fires, while timeout actions may still play.
 */
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Factory;
using ValneRex.Event;
using ValneRex.Manager;
using QuaviTix.Effects;
using QuaviTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml.Linq;
using ValneRex.Media;
using QuaviTix.Extensions;

namespace SelvoVel.ActivityTemplates
{
	public class InstructionComponent : CommonTemplateItem, IInstructionComponent
	{
		/// <summary>
		/// True from when the Timeout segment is set until the timeout list runs out, a button is
		/// pressed, or InterruptTimeout is called.
		/// </summary>
		public bool IsInTimeout => _isTimeoutMode;

		int percentCorrect;

		/// <summary>
		/// Score that MeetsCriteria compares against its test value; taken from the constructor
		/// argument and settable later.
		/// </summary>
		public int PercentCorrect
		{
			get { return percentCorrect; }
			set { percentCorrect = value; }
		}

		public InstructionSetSegment InstructionSetSegment
		{
			get { return _instructionSetSegment; }
			set
			{
				//We dont want our start up state to be overlapped by a new instruction set segment incoming.
				if (value == InstructionSetSegment.Timeout)
				{
					// Timeout is handled apart from other segments: it switches dispatch to the
					// timeout list from its first action and leaves the chosen segment, its
					// filtered list and the main index alone, so the main script resumes where it
					// stopped.
					_isTimeoutMode = true;
					_currentTimeoutInstructionIndex = 0;
				}
				else

				{
					// The segment is stored before Interrupt but the list is rebuilt after it, so
					// CompleteRequiredActions still works over the old list from the old index.
					_instructionSetSegment = value;

					//This is needed to interrupt any currentplaying audio.
					Interrupt();

					//This scheme means that we don't have to overwrite the instructions to set the segment.
					_instructionSet.CurrentInstructionActions = _instructionSetSegment == InstructionSetSegment.All ? _instructionSet.InstructionActions : _instructionSet.InstructionActions.Where(ia => (_instructionSetSegment & ia.InstructionSetSegment) == ia.InstructionSetSegment).ToList();

					// An action is kept when every flag of its own segment is set in the chosen
					// one: with A|B chosen, actions tagged A or A|B stay and one tagged A|C is
					// dropped. For All the list is shared, not copied, so later edits to
					// InstructionActions show at once; a filtered list is a ToList copy that does
					// not see them.
					_currentInstructionIndex = 0;
				}
				// Runs on both branches, after the index or timeout state has been set.
				ResetActionState();
			}
		}

		/// <summary>
		/// Runs every remaining instruction flagged CompleteOnInterrupt, from the current index to
		/// the end of the active list, so their end state is applied even though playback is cut
		/// short. The indexes are not advanced here, and the pending wait is kept for Interrupt.
		/// </summary>
		void CompleteRequiredActions()
		{
			// Uses the same list and index as the poll loop, so an interrupt in timeout mode
			// completes timeout actions rather than main ones.
			var workingCollection = _isTimeoutMode ? _instructionSet.TimeoutInstructionActions : _instructionSet.CurrentInstructionActions;
			var collectionIndex = _isTimeoutMode ? _currentTimeoutInstructionIndex : _currentInstructionIndex;
			// Collect all the instructions so we can iterate over them
			var instructionsSlice = workingCollection.GetRange(collectionIndex, workingCollection.Count - collectionIndex);
			var waitEvent = _waitEvent;

			// Each flagged action runs through the same name lookup as the poll loop, with
			// _currentInstruction set first because the action methods read it;
			// _currentInstruction is left on the last one run.
			foreach (var instruction in instructionsSlice
				.Where(i => i.CompleteOnInterrupt))
			{
				_currentInstruction = instruction;
				// SingleOrDefault throws if more than one public method shares the type name; a
				// type with no matching method is passed over.
				var instructionMethod = _methods
					.SingleOrDefault(m => m.Name == instruction.GetType().Name);

				if (instructionMethod != null)
				{
					instructionMethod.Invoke(this, null);
				}
			}

			// The invoked actions advance the index and may replace the wait, so both are put back.
			if (_isTimeoutMode)
				_currentTimeoutInstructionIndex = collectionIndex;
			else
				_currentInstructionIndex = collectionIndex;
			_waitEvent = waitEvent;
		}

		/// <summary>
		/// The script itself; ResetSegmentInstructionActions and SetTimeOutAudio edit its lists in
		/// place.
		/// </summary>
		protected readonly InstructionSet _instructionSet;
		private InstructionSetSegment _instructionSetSegment;
		/// <summary>
		/// The action being run; set just before its method is invoked, since the action methods
		/// take no arguments.
		/// </summary>
		protected InstructionAction _currentInstruction;
		/// <summary>
		/// Every public method of the runtime type, inherited ones included, cached once for the
		/// name lookup.
		/// </summary>
		private readonly List<MethodInfo> _methods;

		// MediaSet edited
		protected Dictionary<string, IGraphic> _graphics = new Dictionary<string, IGraphic>();
		/// <summary>
		/// Set by PlayAudio; unhighlighted and cleared by the next poll that finds no pending wait.
		/// </summary>
		private IGraphic _graphicToHighlight = null;
		private IText _textToHighlight = null;
		/// <summary>
		/// Graphic turned into a button by EnableButton; cleared by ButtonPressed.
		/// </summary>
		private IGraphic _graphicAsButton = null;
		protected Dictionary<string, IText> _texts = new Dictionary<string, IText>();
		private Dictionary<string, IVideo> _videos = new Dictionary<string, IVideo>();
		private Dictionary<string, IAnimation> _animations = new Dictionary<string, IAnimation>();
		protected Dictionary<string, AudioSequence> _audioSequences = new Dictionary<string, AudioSequence>();
		/// <summary>
		/// Rectangle laid over the button graphic; its Pressed event leads to ButtonPressed.
		/// </summary>
		protected IRectangleSprite Hitbox = null;
		/// <summary>
		/// Wait that holds the poll loop; null or finished lets the next action run.
		/// </summary>
		protected WaitEvent _waitEvent = null;

		// Locals
		private DateTime _buttonEnabledTime;
		/// <summary>
		/// Set by EndInstructionOn; ends the script and makes Interrupt do nothing.
		/// </summary>
		private bool _finishedPlaying = false;
		/// <summary>
		/// While true outside timeout mode, HasAllMediaFinishedPlaying returns false without
		/// running anything; this class never sets it.
		/// </summary>
		protected bool _currentInstructionIsMode = false;
		protected bool _completeForceInstructions = false;
		private bool _isTimeoutMode;
		protected int _currentInstructionIndex;
		/// <summary>
		/// Milliseconds after _buttonEnabledTime at which the next flash toggle is due; starts at
		/// FlashAfter and grows by FlashInterval.
		/// </summary>
		private int _millsecondsTillNextFlash = 0;
		private int _currentTimeoutInstructionIndex;
		/// <summary>
		/// Audio last started by PlayAudio; Interrupt stops it when a wait is pending.
		/// </summary>
		protected AudioSequence _currentAudio = default(AudioSequence);
		/// <summary>
		/// Video last started by PlayVideo, read by VideoDuration.
		/// </summary>
		private IVideo _videoDuration;

		/// <summary>
		/// Non-null while an enabled button waits for its press; it halts the main list.
		/// </summary>
		private EnableButton _currentButtonInstruction;

		public InstructionComponent(
			GameObjectBase gameObjectBase,
			InstructionSet instructionSet,
			int percentCorrect,
			IMediaSet mediaSet,
			IGraphicFactory graphicFactory,
			IVideoFactory videoFactory,
			IAudioFactory audioFactory,
			IAudioManager audioManager,
			IRectangleFactory rectangleFactory,
			ITextFactory textFactory,
			IDateTime dateTime,
			IAnimationFactory animationFactory,
			IActivityTimerFactory activityTimerFactory
			)
			: base(gameObjectBase, mediaSet, graphicFactory, videoFactory, audioFactory, audioManager, rectangleFactory, textFactory, dateTime, animationFactory, activityTimerFactory)
		{
			// Without a set, an empty InstructionSet is used and its CurrentInstructionActions is
			// left as that type sets it up; with one, the current list starts as the very same
			// list object as InstructionActions, matching the All segment set below.
			if (instructionSet == null)
			{
				_instructionSet = new InstructionSet();
			}
			else
			{
				_instructionSet = instructionSet;
				_instructionSet.CurrentInstructionActions = _instructionSet.InstructionActions;
			}

			_instructionSetSegment = InstructionSetSegment.All;
			PercentCorrect = percentCorrect;

			// GetType gives the runtime type, so public action methods declared by a subclass are
			// found too.
			var methods = GetType().GetMethods();
			_methods = methods.ToList();
		}


		public override List<WaitEvent> CreateMedia()
		{
			// Items are created in a fixed order: videos, graphics, audio, texts, animations. A
			// graphic finds its parent only if the parent came earlier in the Graphics
			// enumeration, otherwise it gets none; texts and animations come after every graphic,
			// so any graphic key can be their parent. Every non-null download wait is returned for
			// the caller to wait on.
			var waitEvents = new List<WaitEvent>();
			// Build the media items
			// Videos
			foreach (var display in _instructionSet.Videos)
			{
				var displayValue = display.Value;
				var video = VideoFactory.Create(AudioManager, MediaSet, displayValue.Name);
				_videos[display.Key] = video;

				var videoWaitEvent = DownloadVideo(video);
				if (videoWaitEvent != null)
				{
					waitEvents.Add(videoWaitEvent);
				}
			}

			// Graphics - might have a parent
			foreach (var display in _instructionSet.Graphics)
			{
				var displayValue = display.Value;
				var parentSprite = !string.IsNullOrEmpty(displayValue.Parent) && _graphics.ContainsKey(displayValue.Parent)
					? _graphics[displayValue.Parent]
					: null;
				var graphic = GraphicFactory.Create(MediaSet, displayValue.Name, parentSprite);
				_graphics[display.Key] = graphic;

				var graphicWaitEvent = DownloadGraphic(graphic);
				if (graphicWaitEvent != null)
				{
					waitEvents.Add(graphicWaitEvent);
				}
			}

			foreach (var audioId in _instructionSet.AudioInstructionBundles)
			{
				var audioBundle = audioId.Value;
				var audioItems = new List<IAudio>();
				// Each item downloads on its own, and the bundle becomes one AudioSequence that
				// PlayAudio passes whole to AudioManager.Play.
				foreach (AudioMedia audioItem in audioBundle.AudioItems)
				{
					var audio = AudioFactory.Create(MediaSet, audioItem.Name, audioItem.AudioType, audioItem.AudioRequirement);
					audioItems.Add(audio);
					var audioWaitEvent = DownloadAudio(audio);
					if (audioWaitEvent != null)
					{
						waitEvents.Add(audioWaitEvent);
					}
				}
				_audioSequences[audioId.Key] = new AudioSequence(audioItems.ToArray());
			}

		    foreach (var text in _instructionSet.Texts)
			{
				var textValue = text.Value;
				var parentSprite = !string.IsNullOrEmpty(textValue.Parent) && _graphics.ContainsKey(textValue.Parent)
					? _graphics[textValue.Parent]
					: null;
				// Texts have no download step, so they add no wait event.
				var newText = TextFactory.Create(textValue.TextValue, parentSprite);
				_texts[text.Key] = newText;
			}

			foreach (var display in _instructionSet.Animations)
			{
				var parentSprite = !string.IsNullOrEmpty(display.Value.Parent) && _graphics.ContainsKey(display.Value.Parent)
					? _graphics[display.Value.Parent]
					: null;
				var animation = AnimationFactory.Create(MediaSet, display.Value.Name, parentSprite);
				_animations[display.Key] = animation;

				var animationWaitEvent = DownloadAnimation(animation);
				if (animationWaitEvent != null)
				{
					waitEvents.Add(animationWaitEvent);
				}
			}

			return waitEvents;
		}

		/// <summary>
		/// The download hooks are virtual so a subclass can replace them; a null return adds
		/// nothing to the list CreateMedia returns.
		/// </summary>
		protected virtual WaitEvent DownloadAnimation(IAnimation animation)
		{
			return animation.Download();
		}

		protected virtual WaitEvent DownloadGraphic(IGraphic graphic)
		{
			return graphic.Download();
		}

		protected virtual WaitEvent DownloadVideo(IVideo video)
		{
			return video.Download();
		}

		protected virtual WaitEvent DownloadAudio(IAudio audio)
		{
			return audio.Download();
		}

		public override void SetupMedia()
		{
			// Each created item's key is looked up in the InstructionSet dictionary it came from.
			// A ZIndex of 0 and a Size of (0,0) both mean keep the item's own value.
			var defaultPoint = new Point(0, 0);
			//Videos
			foreach (var display in _videos)
			{
				var video = display.Value;
				var key = display.Key;
				video.Location = _instructionSet.Videos[key].Location;

				if (_instructionSet.Videos[key].ZIndex != 0)
					video.ZIndex = _instructionSet.Videos[key].ZIndex;

				if (_instructionSet.Videos[key].Size != defaultPoint)
				{
					video.Resize(_instructionSet.Videos[key].Size.X, _instructionSet.Videos[key].Size.Y);
				}
			}

			//Graphics
			foreach (var display in _graphics)
			{
				var graphic = display.Value;
				var key = display.Key;
				graphic.Location = _instructionSet.Graphics[key].Location;

				if (_instructionSet.Graphics[key].ZIndex != 0)
					graphic.ZIndex = _instructionSet.Graphics[key].ZIndex;

				if (_instructionSet.Graphics[key].Size != defaultPoint)
				{
					// Only graphics go through scaling, so a graphic can give one side and have
					// the other worked out from its natural size.
					var scaledPoint = ScaleGraphicIfRequired(graphic.NaturalWidth, graphic.NaturalHeight,
					                                         _instructionSet.Graphics[key].Size);
					graphic.Resize(scaledPoint.X, scaledPoint.Y);
				}

				// The highlight is another graphic of the same set, named by key; an unknown key
				// leaves HighlightSprite unchanged.
				if (!string.IsNullOrEmpty(_instructionSet.Graphics[key].HighlightGraphic) &&
				    _graphics.ContainsKey(_instructionSet.Graphics[key].HighlightGraphic))

				{
					var highlightGraphic = _graphics[_instructionSet.Graphics[key].HighlightGraphic];
					if (highlightGraphic != null)
					{
						graphic.HighlightSprite = highlightGraphic;
					}
				}

				graphic.Visible = _instructionSet.Graphics[key].Visible;
			}

			//Texts
			foreach (var display in _texts)
			{
				var key = display.Key;
				var text = _instructionSet.Texts[key];
				var newText = _texts[key];
				newText.Location = text.Location;

				if (_instructionSet.Texts[key].ZIndex != 0)
					newText.ZIndex = _instructionSet.Texts[key].ZIndex;

				var size = text.Size;

				if (size != defaultPoint)
				{
					newText.Width = size.X;
					newText.Height = size.Y;
				}

				newText.FontFamily = text.FontFamily;
				newText.TextAlignment = text.TextAlignment;
				// A default Color means unset and keeps the text's own color; likewise a FontSize
				// of zero or less.
				if (!text.Color.Equals(default(Color)))
				{
					newText.SetColor(text.Color);
				}
				if (text.FontSize > 0)
				{
					newText.FontSize = text.FontSize;
				}
			}

			foreach (var display in _animations)
			{
				var animation = _animations[display.Key];
				var animationValue = _instructionSet.Animations[display.Key];
				animation.Location = animationValue.Location;

				if (animationValue.Size != defaultPoint)
				{
					animation.Resize(animationValue.Size.X, animationValue.Size.Y);
				}
			}
		}

		protected Point ScaleGraphicIfRequired(int naturalWidth, int naturalHeight, Point desiredSize)
		{
			// A side within 0.1 of zero counts as unset and is derived from the other in
			// proportion to the natural size. Example: desired (0, 400) with natural 300x200 gives
			// X = 400 / 200 * 300 = 600. If X is unset and |Y| is at most 1 but not unset, the
			// size comes back unchanged; if Y is unset, Y is derived from X.
			const double diff = 0.1;
			var zero = 0.0;

			if (Math.Abs(desiredSize.X - zero) < diff && Math.Abs(desiredSize.Y - zero) > 1)
			{
				desiredSize.X = (desiredSize.Y / naturalHeight) * naturalWidth;
			}
			else if (Math.Abs(desiredSize.Y - zero) < diff)
			{
				desiredSize.Y = (desiredSize.X / naturalWidth) * naturalHeight;
			}
			return desiredSize;
		}

		public override void StartMedia()
		{
			// Runs the first poll at once, so the first action starts without waiting for the
			// caller's next poll.
			HasAllMediaFinishedPlaying();
		}

		public override bool HasAllMediaFinishedPlaying()
		{
			// Called to find out if there are any more instruction Actions, if not then CompleteAction needs to be triggered
			// Primitives: Playing audio

			if (_currentInstructionIsMode && !_isTimeoutMode)
			{
				return false;
			}

			// A pending button runs its flash and move-on timers on every poll. Outside timeout
			// mode it holds everything; in timeout mode polling goes on so timeout actions can
			// play while the button waits.
			if (_currentButtonInstruction != null)
			{
				// Process button timers
				ProcessButtonTimers();

				if (!_isTimeoutMode)
				{
					return false;
				}
			}

			// Any unfinished wait holds the poll, including one left by a timeout action.
			if (_waitEvent != null && !_waitEvent.IsFinished)
			{
				return false;
			}

			// The wait is over, so the highlight from PlayAudio is removed; with Wait off that
			// happens on the very next poll.
			if (_graphicToHighlight != null)
			{
				_graphicToHighlight.Unhighlight();
				_graphicToHighlight = null;
			}

			if (_textToHighlight != null)
			{
				_textToHighlight.Unhighlight();
				_textToHighlight = null;
			}

			// HaveAnotherAction, checked next, also drops timeout mode once the timeout list is
			// used up, so the following step falls back to the main list.
			_waitEvent = null;

			// Have we had an end action
			if (_finishedPlaying || !HaveAnotherAction())
			{
				// Everything has finished
				return true;
			}

			// A button still waiting when the timeout actions run out goes on waiting for its
			// press. The main index still points at it, so it must not run again.
			if (_currentButtonInstruction != null && !_isTimeoutMode)
			{
				return false;
			}

			// Timeout mode still on here means HaveAnotherAction found a timeout action left.
			var currentActions = _isTimeoutMode ? _instructionSet.TimeoutInstructionActions : _instructionSet.CurrentInstructionActions;

			_currentInstruction = currentActions[_isTimeoutMode ? _currentTimeoutInstructionIndex : _currentInstructionIndex];

			// An action type with no same-named public method is passed over by advancing the
			// index. False is returned after any action, even the last, so true comes on a later
			// poll.
			var method = _methods.SingleOrDefault(m => m.Name == _currentInstruction.GetType().Name);
			if (method == null)
			{
				CompleteAction();
			}
			else
			{
				method.Invoke(this, null);
			}
			return false;
		}

		public override void ResetWait()
		{
			// Drops the pending wait without calling its Interrupt, so the next poll moves on.
			_waitEvent = null;
		}

		protected void CompleteAction()
		{
			// Advances whichever index is active, with no upper bound; HaveAnotherAction compares
			// it with the list's Count.
			if (_isTimeoutMode)
			{
				_currentTimeoutInstructionIndex++;
			}
			else
			{
				_currentInstructionIndex++;
			}
		}

		protected bool HaveAnotherAction()
		{
			// Not a pure check: when the timeout index reaches the end it switches timeout mode
			// off, leaving that index at Count until the Timeout segment or InterruptTimeout sets
			// it back to 0.
			if (_isTimeoutMode)
			{
				if (_currentTimeoutInstructionIndex < _instructionSet.TimeoutInstructionActions.Count)
				{
					return true;
				}
				else
				{
					_isTimeoutMode = false;
				}
			}
			return _currentInstructionIndex < _instructionSet.CurrentInstructionActions.Count;
		}

		public IGraphic GetGraphic(string stringId)
		{
			// The Get methods return null for a null, empty or unknown id.
			return !string.IsNullOrEmpty(stringId) && _graphics.ContainsKey(stringId)
			       	? _graphics[stringId]
			       	: null;
		}

		public IVideo GetVideo(string stringId)
		{
			return !string.IsNullOrEmpty(stringId) && _videos.ContainsKey(stringId)
			       	? _videos[stringId]
			       	: null;
		}

		public IText GetText(string stringId)
		{
			return !string.IsNullOrEmpty(stringId) && _texts.ContainsKey(stringId)
			       	? _texts[stringId]
			       	: null;
		}

		public IAnimation GetAnimation(string stringId)
		{
			return !string.IsNullOrEmpty(stringId) && _animations.ContainsKey(stringId)
			       	? _animations[stringId]
			       	: null;
		}

		public AudioSequence GetInstructionSetAudio(string stringId)
		{
			return !string.IsNullOrEmpty(stringId) && _audioSequences.ContainsKey(stringId)
			       	? _audioSequences[stringId]
			       	: null;
		}

		public void ResetSegmentInstructionActions()
		{
			var resetSegmentInstruction = _currentInstruction as ResetSegmentInstructionActions;
			if (resetSegmentInstruction == null)
			{
				CompleteAction();
			}
			else
			{
				// Timeout replaces the timeout list in place. Other targets remove actions whose
				// segment equals the target exactly, not by flag match, then append the new
				// actions after retagging them. While All is active the current list is this same
				// list, so the change shows at once and removals before the current index change
				// which action comes next.
				if (resetSegmentInstruction.TargetInstructionSetSegment == InstructionSetSegment.Timeout)
				{
					_instructionSet.TimeoutInstructionActions.Clear();
					_instructionSet.TimeoutInstructionActions.AddRange(resetSegmentInstruction.InstructionActions);
				}
				else
				{
					_instructionSet.InstructionActions.RemoveAll(i => i.InstructionSetSegment == resetSegmentInstruction.TargetInstructionSetSegment);
					foreach (var instructionAction in resetSegmentInstruction.InstructionActions)
					{
						instructionAction.InstructionSetSegment = resetSegmentInstruction.TargetInstructionSetSegment;
						_instructionSet.InstructionActions.Add(instructionAction);
					}
				}

				CompleteAction();
			}
		}

		public void FadeGraphic()
		{
			// Each action method has this shape: cast _currentInstruction to its own type and, on
			// a mismatch or missing target, just advance. Otherwise it acts, keeps the returned
			// wait only when Wait is set, and advances at once; the poll loop then holds the next
			// action until a kept wait finishes, while an unkept transition runs on alongside
			// later actions.
			var fadeGraphic = _currentInstruction as FadeGraphic;
			if (fadeGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(_currentInstruction.TargetID);
				if (graphic == null)
				{
					CompleteAction();
				}
				else
				{
					_waitEvent = graphic.FadeTo(fadeGraphic.Milliseconds, fadeGraphic.Opacity);
					if (!fadeGraphic.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public void MoveGraphic()
		{
			var moveGraphic = _currentInstruction as MoveGraphic;
			if (moveGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(_currentInstruction.TargetID);
				if (graphic == null)
				{
					CompleteAction();
				}
				else
				{
					_waitEvent = graphic.MoveTo(moveGraphic.TargetLocation, moveGraphic.Milliseconds,
					                                moveGraphic.EaseType);
					if (!moveGraphic.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public void ResizeGraphic()
		{
			var resizeGraphic = _currentInstruction as ResizeGraphic;
			if (resizeGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(_currentInstruction.TargetID);
				if (graphic == null)
				{
					CompleteAction();
				}
				else
				{
					// A nonzero ScaleFactor takes priority; otherwise ScaleDimensions supplies the
					// X and Y.
					if (resizeGraphic.ScaleFactor != 0)
					{
						_waitEvent = graphic.ResizeTo(resizeGraphic.ScaleFactor, resizeGraphic.Milliseconds,
						                                  resizeGraphic.EaseType);
					}
					else
					{
						_waitEvent = graphic.ResizeTo(resizeGraphic.ScaleDimensions.X, resizeGraphic.ScaleDimensions.Y,
						                                  resizeGraphic.Milliseconds, resizeGraphic.EaseType);
					}

					if (!resizeGraphic.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public void ShowGraphic()
		{
			var showGraphic = _currentInstruction as ShowGraphic;
			if (showGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				// A missing graphic is ignored and the step still completes; the show, hide and
				// gray actions all behave so.
				var graphic = GetGraphic(showGraphic.TargetID);
				if (graphic != null)
				{
					graphic.Visible = true;
				}

				CompleteAction();
			}
		}

		public void HideGraphic()
		{
			var hideGraphic = _currentInstruction as HideGraphic;
			if (hideGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(hideGraphic.TargetID);
				if (graphic != null)
				{
					graphic.Visible = false;
				}
				CompleteAction();
			}
			
		}

		public void HideText()
		{
			var hideText = _currentInstruction as HideText;
			if (hideText == null)
			{
				CompleteAction();
			}
			else
			{
				var text = GetText(hideText.TargetID);
				if (text != null)
				{
					text.Visible = false;
				}
				CompleteAction();
			}
		}

		public void GrayGraphic()
		{
			var grayGraphic = _currentInstruction as GrayGraphic;
			if (grayGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(grayGraphic.TargetID);
				if (graphic != null)
				{
					// ClearGray chooses between undoing and applying gray; HighlightGraphic uses
					// ClearHighlight the same way.
					if (grayGraphic.ClearGray)
					{
						graphic.Ungray();
					}
					else
					{
						graphic.Gray();
					}
				}

				CompleteAction();
			}
		}

		public void HighlightGraphic()
		{
			var highlightGraphic = _currentInstruction as HighlightGraphic;
			if (highlightGraphic == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(highlightGraphic.TargetID);
				if (graphic != null)
				{
					if (highlightGraphic.ClearHighlight)
					{
						graphic.Unhighlight();
					}
					else
					{
						graphic.Highlight();
					}
				}

				CompleteAction();
			}
		}

		public void SetParent()
		{
			var set = _currentInstruction as SetParent;
			if (set == null)
			{
				CompleteAction();
			}
			else
			{
				var graphic = GetGraphic(_currentInstruction.TargetID);
				// An empty or unknown Parent gives a null parent; the location is applied after
				// the parent change.
				var parentSprite = string.IsNullOrEmpty(set.Parent) ? null : GetGraphic(set.Parent);
				if (graphic != null)
				{
					graphic.ChangeParentTo(parentSprite);
					graphic.Location = set.TargetLocation;
				}
				CompleteAction();
			}
		}

		public void PlayAudio()
		{
			var playAudio = _currentInstruction as PlayAudio;
			if (playAudio == null)
			{
				CompleteAction();
			}
			else
			{
				var audio = GetInstructionSetAudio(playAudio.TargetID);
				if (audio == null)
				{
					// An id with no created bundle throws rather than being passed over, unlike
					// missing targets elsewhere.
					if (!_audioSequences.ContainsKey(playAudio.TargetID))
						throw new ArgumentException("Tried to play undefined audio bundle: " + playAudio.TargetID);
					CompleteAction();

				}
				else
				{
					// Both lookups accept unknown ids; a positive Glow installs a new GlowEffect
					// before highlighting, otherwise the item's existing highlight effect is used.
					_textToHighlight = GetText(playAudio.HighlightTextId);
					_graphicToHighlight = GetGraphic(playAudio.Highlight);
					if (_graphicToHighlight != null)
					{
						if (playAudio.Glow > 0)
						{
							_graphicToHighlight.HighlightEffect = new GlowEffect();
							((GlowEffect)_graphicToHighlight.HighlightEffect).GlowAmount = playAudio.Glow;
						}
						_graphicToHighlight.Highlight();
					}
					if (_textToHighlight != null)
					{
						if(playAudio.Glow > 0)
						{
							_textToHighlight.HighlightEffect = new GlowEffect();
							((GlowEffect)_textToHighlight.HighlightEffect).GlowAmount = playAudio.Glow;
						}
						_textToHighlight.Highlight();
					}
					_waitEvent = AudioManager.Play(audio);
					// _currentAudio is recorded even when the wait is dropped, but Interrupt stops
					// it only while some wait is pending.
					_currentAudio = audio;
					if (!playAudio.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public void PlayVideo()
		{
			var playVideo = _currentInstruction as PlayVideo;
			if (playVideo == null)
			{
				CompleteAction();
			}
			else
			{
				var video = GetVideo(playVideo.TargetID);
				if (video == null)
				{
					CompleteAction();
				}
				else
				{
					// Kept for VideoDuration, which needs a PlayVideo to have run first.
					_videoDuration = video;
					_videoDuration = video;
					video.Visible = true;
					_waitEvent = video.Play();
					if (!playVideo.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public double VideoDuration()
		{
			return _videoDuration.Duration.TotalMilliseconds;
		}

		public void PlayAnimation()
		{
			var playAnimation = _currentInstruction as PlayAnimation;
			if (playAnimation == null)
			{
				CompleteAction();
			}
			else
			{
				var animation = GetAnimation(playAnimation.TargetID);
				if (animation == null)
				{
					CompleteAction();
				}
				else
				{
					animation.Visible = true;
					_waitEvent = animation.Play(true, -1, -1);
					if (!playAnimation.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public void EnableButton()
		{
			_currentButtonInstruction = _currentInstruction as EnableButton;

			if (_currentButtonInstruction == null)
			{
				CompleteAction();
			}
			else
			{
				// On success this never calls CompleteAction, so the main index stays on this
				// action until ButtonPressed advances it.
				var graphic = GetGraphic(_currentButtonInstruction.TargetID);

				if (graphic == null)
				{
					CompleteAction();
				}
				else
				{
					RaiseEnableUserInput();

					// The hitbox is sized to the graphic and attached at its origin so it covers
					// it; real presses and the move-on timer both reach ButtonPressed through its
					// Pressed event.
					Hitbox = RectangleFactory.Create(null);
					Hitbox.Width = graphic.Width;
					Hitbox.Height = graphic.Height;
					Hitbox.ChangeParentTo(graphic);
					Hitbox.Location = Point.Origin;
					Hitbox.Pressed += ButtonPressed;

					Hitbox.Enable();
					graphic.Enable();
					_graphicAsButton = graphic;
					// Timers use the wall clock from this moment; the first flash is due
					// FlashAfter milliseconds later.
					_buttonEnabledTime = DateTime.Now;
					_millsecondsTillNextFlash = _currentButtonInstruction.FlashAfter;
					// Set it to glow
					if (_currentButtonInstruction.Glow > 0)
					{
						// The glow only sets the highlight effect; FlashButton turns the highlight
						// on and off.
						graphic.HighlightEffect = new GlowEffect();
						((GlowEffect)graphic.HighlightEffect).GlowAmount = _currentButtonInstruction.Glow;
					}
				}
			}
		}

		private void ProcessButtonTimers()
		{
			// Each poll past the due time toggles the highlight once and moves the due time on by
			// FlashInterval. Example: FlashAfter 2000 and FlashInterval 500 toggle at about 2000,
			// 2500 and 3000 ms, each on the first poll past that time; after a long gap one toggle
			// happens per poll until it catches up.
			if (_currentButtonInstruction.EnableFlash && DateTime.Now > _buttonEnabledTime.AddMilliseconds(_millsecondsTillNextFlash))
			{
				FlashButton();
			}
			// A positive MoveOnAfter acts as a press once it elapses.
			if (_currentButtonInstruction.MoveOnAfter.HasValue && _currentButtonInstruction.MoveOnAfter.Value > 0 &&
			    DateTime.Now > _buttonEnabledTime.AddMilliseconds(_currentButtonInstruction.MoveOnAfter.Value))
			{
				Hitbox.FirePressed(Hitbox, new PressEventArgs());
			}
		}

		private void ButtonPressed(object sender, PressEventArgs e)
		{
			// After unsubscribing, further presses on this hitbox no longer reach here.
			if (Hitbox != null)
			{
				Hitbox.Pressed -= ButtonPressed;
				Hitbox = null;
			}

			if(_graphicAsButton.IsHighlighted)
			{
				_graphicAsButton.Unhighlight();
			}

			_graphicAsButton = null;
			_currentButtonInstruction = null;

			// Timeout mode is left before Interrupt and CompleteAction, so required actions
			// complete from the main list and the main index moves past the EnableButton action;
			// the timeout index is not reset here.
			if (_isTimeoutMode)
			{
				_isTimeoutMode = false;
			}
			// Stops any pending wait, such as timeout audio, before input is disabled and the
			// script moves on.
			Interrupt();
			RaiseDisableUserInput();
			CompleteAction();
		}

		private void FlashButton()
		{
			if (_currentButtonInstruction == null)
			{
				//already completed
				return;
			}

			// Each call flips the state, so highlight on and off alternate.
			if (_graphicAsButton != null)
			{
				// Change graphics here
				if (_graphicAsButton.IsHighlighted)
				{
					_graphicAsButton.Unhighlight();
				}
				else
				{
					_graphicAsButton.Highlight();
				}
				_millsecondsTillNextFlash += _currentButtonInstruction.FlashInterval;
			}
		}

		public void ChangeText()
		{
			var changeText = _currentInstruction as ChangeText;
			if (changeText == null)
			{
				CompleteAction();
			}
			else
			{
				var text = GetText(changeText.TargetID);
				if (text == null)
				{
					CompleteAction();
				}
				else
				{
					// Moves to the value after the one shown and stays on the last. With [a, b,
					// c]: a shows b; c gives index 3, clamped to 2, so c stays; a text not in the
					// list gives -1 + 1 = 0, showing a. The list must not be empty.
					var index = changeText.NewTextValues.IndexOf(text.GetText()) + 1;
					if (!(index < changeText.NewTextValues.Count))
						index = changeText.NewTextValues.Count - 1;
					text.SetText(changeText.NewTextValues[index]);

					CompleteAction();
				}
			}
		}

		public void MoveText()
		{
			var move = _currentInstruction as MoveText;
			if (move ==  null)
			{
				CompleteAction();
			}
			else
			{
				var text = GetText(_currentInstruction.TargetID);
				if (text == null)
				{
					CompleteAction();
				}
				else
				{
					_waitEvent = text.MoveTo(move.TargetLocation, move.Milliseconds, move.EaseType);
					if(!move.Wait)
					{
						_waitEvent = null;
					}
					CompleteAction();
				}
			}
		}

		public void EnableUserInput()
		{
			var enable = _currentInstruction as EnableUserInput;
			if (enable == null)
			{
				CompleteAction();
			}
			else
			{
				RaiseEnableUserInput();
				CompleteAction();
			}
		}

		public void DisableUserInput()
		{
			var disable = _currentInstruction as DisableUserInput;
			if (disable == null)
			{
				CompleteAction();
			}
			else
			{
				RaiseDisableUserInput();
				CompleteAction();
			}
		}

		public void Delay()
		{
			var delay = _currentInstruction as Delay;
			if (delay == null)
			{
				CompleteAction();
			}
			else
			{
				// A delay always keeps its wait; Interruptible is handed to the timer wait.
				_waitEvent = new TimerWaitEvent(ActivityTimerFactory, delay.Milliseconds, delay.Interruptible);
				CompleteAction();
			}
		}

		public void SetTimeOutAudio()
		{
			var setTimeOutAudio = _currentInstruction as SetTimeOutAudio;
			if (setTimeOutAudio == null)
			{
				CompleteAction();
			}
			else
			{
				// Replaces the whole timeout list with one PlayAudio of the given bundle; the
				// other PlayAudio fields keep their defaults.
				_instructionSet.TimeoutInstructionActions.Clear();
				PlayAudio playAudio = new PlayAudio { TargetID = setTimeOutAudio.TargetID };

				_instructionSet.TimeoutInstructionActions.Add(playAudio);
				CompleteAction();
			}
		}

		public void MeetsCriteria()
		{
			var meetsCriteria = _currentInstruction as MeetsCriteria;
			if (meetsCriteria == null || meetsCriteria.EndOfGroup)
			{
				CompleteAction();
			}
			else
			{
				// Only the Percentage target is tested; any other target, like an EndOfGroup
				// marker, just advances.
				if (!_currentInstruction.TargetID.Equals("Percentage"))
				{
					CompleteAction();
				}
				else
				{
					var criteriaMet = false;
					// A condition not listed leaves criteriaMet false.
					switch (meetsCriteria.TestCondition)
					{
						case CommonTemplateActivityData.Conditions.EqualTo:
							criteriaMet = PercentCorrect == meetsCriteria.TestValue;
							break;
						case CommonTemplateActivityData.Conditions.LessThan:
							criteriaMet = PercentCorrect < meetsCriteria.TestValue;
							break;
						case CommonTemplateActivityData.Conditions.LessThanOrEqualTo:
							criteriaMet = PercentCorrect <= meetsCriteria.TestValue;
							break;
						case CommonTemplateActivityData.Conditions.GreaterThanOrEqualTo:
							criteriaMet = PercentCorrect >= meetsCriteria.TestValue;
							break;
						case CommonTemplateActivityData.Conditions.GreaterThan:
							criteriaMet = PercentCorrect > meetsCriteria.TestValue;
							break;
					}

					// Not met: only this action is passed, so the next one runs. Met: the next
					// action is skipped too, and with GroupFollowingInstructions skipping goes on
					// up to the next MeetsCriteria or the end. Example: PercentCorrect 40 with
					// LessThan 50 is met, so in [check, X, Y, marker, Z] X and Y are skipped; with
					// 70 they run.
					CompleteAction();

					if (!criteriaMet)
					{
						return;
					}

					CompleteAction();
					while (meetsCriteria.GroupFollowingInstructions && HaveAnotherAction())
					{
						// The next MeetsCriteria is not skipped, so it runs on the next poll,
						// whether it opens a new group or is an EndOfGroup marker.
						if (_instructionSet.CurrentInstructionActions[_currentInstructionIndex] is MeetsCriteria)
						{
							// start the grouping again
							return;
						}
						CompleteAction();
					}
				}
			}
		}

		public void EndInstructionOn()
		{
			// Invoked by name like other actions, with no type check; once the flag is set, the
			// next poll with no pending wait reports the script finished.
			CompleteAction();
			_finishedPlaying = true;
		}

		public void RaiseEnableUserInput()
		{
			_enableUserInputEventHandler.RaiseEvent(this, EventArgs.Empty);
		}

		public void RaiseDisableUserInput()
		{
			_disableUserInputEventHandler.RaiseEvent(this, EventArgs.Empty);
		}

		protected override bool CanBeInterrupted()
		{
			// An ended script can no longer be interrupted, in addition to the base rule.
			return base.CanBeInterrupted() && !_finishedPlaying;
		}

		public override void Interrupt()
		{
			if (!CanBeInterrupted() )
			{
				return;
			}

			// Required actions run first, so they complete even when no wait is pending.
			CompleteRequiredActions();

			// Only a pending wait is cut short; its audio items are stopped one by one before the
			// wait itself is interrupted.
			if (_waitEvent != null && !_waitEvent.IsFinished)
			{
				if (_currentAudio != null)
				{
					foreach (var audio in _currentAudio.Audios)
					{
						audio.Stop();
					}
				}
				_currentAudio = null;
				_waitEvent.Interrupt();
			}
		}

		public void InterruptTimeout()
		{
			// Interrupts while still in timeout mode, so required timeout actions complete, then
			// returns to the main list with the timeout index back at 0.
			Interrupt();
			_isTimeoutMode = false;
			_currentTimeoutInstructionIndex = 0;
		}

		public override void Dispose()
		{
			// Each collection is disposed and then set to null, so a second call skips it.
			if (_videos != null)
			{
				foreach (var video in _videos)
				{
					video.Value.Dispose();
				}
				_videos = null;
			}
			if (_graphics != null)
			{
				foreach (var graphic in _graphics)
				{
					graphic.Value.Dispose();
				}
				_graphics = null;
			}
			if (_texts != null)
			{
				foreach (var text in _texts)
				{
					text.Value.Dispose();
				}
				_texts = null;
			}
			if (_audioSequences != null)
			{
				foreach (var sequenceArray in _audioSequences.Values)
				{
					foreach (var sequence in sequenceArray.Audios)
					{
						sequence.Dispose();
					}
				}
				_audioSequences = null;
			}
			// The pending wait is dropped without being interrupted.
			_waitEvent = null;
			base.Dispose();
		}
	}
}
