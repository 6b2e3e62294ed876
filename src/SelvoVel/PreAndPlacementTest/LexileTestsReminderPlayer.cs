/*
 * Plays a reminder screen of three bullet-point texts revealed one at a time, each paired with a
 * narration clip. Initialize creates the background, the backdrop and four audio clips, and
 * returns download wait events for them after the base events. SetUp registers these for disposal,
 * builds hidden texts stacked inside the backdrop, and subscribes the handlers. Play starts the
 * first clip. From then on, each clip that stops fades in a text, and each completed fade plays
 * the next clip. When the fourth clip stops, the question is reported as answered.
 */
using System;
using System.Linq;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
	internal class LexileTestsReminderPlayer : TestQuestionPlayer
	{
		private const string BACKGROUND = "LT_background";
		private const string QUESTION_BACKDROP = "LT_questionBackdrop1";
		private const string REMINDER_PREFIX_AUDIO = "LT_reminder";

		public LexileTestsReminderPlayer(QuestionPlayerDependencies dependencies)
			: base(dependencies, false)
		{
		}

		public override WaitEvent[] Initialize()
		{
			var waitEvents = base.Initialize();

			//BACKGROUND
			_background = Factory.GraphicFactory.Create(MediaSet, BACKGROUND, parent: null);
			_containerSprite = Factory.GraphicFactory.Create(MediaSet, QUESTION_BACKDROP, parent: null);

			//AUDIO
			for (var i = 0; i < _reminderAudios.Count(); i++)
			{
				// Names are the prefix plus a 1-based index, so i = 0 gives "LT_reminder1".
				// OnAudioStopped strips the prefix to recover this number, so the names must keep
				// this form.
				_reminderAudios[i] = Factory.AudioFactory.Create(MediaSet, REMINDER_PREFIX_AUDIO + (i + 1), AudioType.Activity);
			}

			//DOWNLOADWAITEVENT
			var guiEvents = new[] { new DownloadWaitEvent(_background), new DownloadWaitEvent(_containerSprite) };
			var audioWaitEvents = _reminderAudios.Select(x => new DownloadWaitEvent(x)).ToArray();
			return waitEvents.Concat(guiEvents).Concat(audioWaitEvents).ToArray();
		}

		public override void SetUp()
		{
			base.SetUp();

			//AUDIO
			QuestionDisposables.AddRange(_reminderAudios);

			//BACKGROUND
			_background.Location = new Point(0, 0);
			QuestionDisposables.Add(_background);

			//CONTAINER SPRITE
			_containerSprite.Location = new Point(PANEL_OUTSIDE_MARGIN, PANEL_OUTSIDE_MARGIN);
			QuestionDisposables.Add(_containerSprite);

			//REMINDER TEXTS
			for (var i = 0; i < _reminderTexts.Count(); i++)
			{
				//create
				_reminderTexts[i] = Factory.TextFactory.Create(REMINDER_STRINGS[i], _containerSprite);
				_reminderTexts[i].Location = new Point(PANEL_INSIDE_X_MARGIN, PANEL_INSIDE_Y_MARGIN);
				_reminderTexts[i].FontSize = 32;
				_reminderTexts[i].Width = _containerSprite.Width - (PANEL_INSIDE_X_MARGIN * 2);
				// Texts start fully transparent and are revealed only by the audio and fade chain.
				_reminderTexts[i].Opacity = 0;
			}

			//NOTE: THIS MUST BE DONE AFTER CREATION
			for (var i = 1; i < _reminderTexts.Count(); i++)
			{
				// This must run after every text exists because each Y depends on the previous
				// text's Height. For example, text 0 at Y 45 with height 80 puts text 1 at Y 155.
				_reminderTexts[i].Y = _reminderTexts[i - 1].Y + _reminderTexts[i - 1].Height + 30;
			}

			//REGISTER EVENT HANDLER
			foreach (var audio in _reminderAudios)
			{
				audio.Stopped += OnAudioStopped;
			}

			foreach (var text in _reminderTexts)
			{
				text.FadeCompleted += OnFadeDone;
			}
		}

		public override void Play()
		{
			base.Play();

			//HIDE CHECK BUTTON AND PLAY AUDIO
			CheckButton.Visible = false;
			// Only the first clip is started here. The handlers chain the remaining clips and
			// texts.
			AudioManager.Play(_reminderAudios[0], false);
		}

		public override void Dispose()
		{
			foreach (var audio in _reminderAudios)
			{
				// Removes the same handlers that SetUp added, before the base class disposes the
				// objects.
				audio.Stopped -= OnAudioStopped;
			}

			foreach (var text in _reminderTexts)
			{
				text.FadeCompleted -= OnFadeDone;
			}

			base.Dispose();
		}

		private void OnAudioStopped(object sender, AudioEventArgs e)
		{
			// "LT_reminder2" yields "2", which fades in the second text. "4" means the final clip
			// finished.
			var count = e.Audio.AudioName.Replace(REMINDER_PREFIX_AUDIO, "");
			switch (count)
			{
				case "1":
					_reminderTexts[0].FadeIn(FADE_TIME);
					break;
				case "2":
					_reminderTexts[1].FadeIn(FADE_TIME);
					break;
				case "3":
					_reminderTexts[2].FadeIn(FADE_TIME);
					break;
				case "4":
					FireAnswered(this, new System.EventArgs());
					break;
				default:
					// Any name outside 1 to 4 throws instead of being ignored.
					throw new Exception("OnAudioStopped called from an unexpected source: " + sender);
			}
		}

		private void OnFadeDone(object sender, EventArgs e)
		{
			// A finished fade of text n plays clip n+1, giving the order: clip 1, text 0, clip 2,
			// text 1, clip 3, text 2, clip 4.
			if (sender == _reminderTexts[0])
			{
				AudioManager.Play(_reminderAudios[1], false);
			}
			else if (sender == _reminderTexts[1])
			{
				AudioManager.Play(_reminderAudios[2], false);
			}
			else if (sender == _reminderTexts[2])
			{
				AudioManager.Play(_reminderAudios[3], false);
			}
			else
			{
				throw new Exception("OnFadeDone called from an unexpected source: " + sender);
			}
		}

		//REMINDER STRING
		private static readonly string[] REMINDER_STRINGS = new[]
{
			"• You have as much time as you need, so do not hurry. If you don’t finish the test today, you can finish later.",
			"• Be sure to choose the best answer based on the information given.",
			"• Review your answer to each question before clicking the check button."
		};

		//CONST
		private const int PANEL_OUTSIDE_MARGIN = 21;
		private const int PANEL_INSIDE_X_MARGIN = 31;
		private const int PANEL_INSIDE_Y_MARGIN = 45;
		private const int FADE_TIME = 500;

		//GUI
		private IGraphic _background;
		private IGraphic _containerSprite;

		//AUDIO
		private readonly IAudio[] _reminderAudios = new IAudio[4];
		/// <summary>
		/// There are four clips but only three texts, because the fourth clip has no text and ends
		/// the question.
		/// </summary>
		private readonly IText[] _reminderTexts = new IText[3];
	}
}
