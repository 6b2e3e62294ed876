/*
 * Contract for an assessment component that presents a question with answers and targets, each
 * reached as an IAssessmentItem by id. Callers drive the display through show, enable, highlight,
 * flash and gray calls, and through click-to-listen, bounce and force-correct modes. The component
 * reports selection, submission, correctness and mode changes through its events. It is
 * downloadable, needs layout and must be disposed.
 */
using System;
using ValneRex.Sprites;
using QuaviTix;
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Manager;

namespace ValneRex.Components.CommonData
{
	public interface IAssessmentComponent: IDisposable, IDownloadable, ILayoutRequired
	{
		event EventHandler<EventArgs> Downloaded;
		
		event EventHandler<PressEventArgs> AnswerSelected;
		
		event EventHandler<AnswersSelectedEventArgs> AnswersSubmitted;
		
		event EventHandler<AssessmentAnswerSubmittedEventArgs> ComponentFinished;

		event EventHandler<AssessmentAnswerSubmittedEventArgs> CorrectSubmitted;
		
		event EventHandler<AssessmentAnswerSubmittedEventArgs> IncorrectSubmitted;
		
		event EventHandler<EventArgs> ClickToListenModeEnded;

		event EventHandler<EventArgs> CompleteAnswerSelected;

		event EventHandler<EventArgs> BeginForceCorrect;
		
		/// <summary>
		/// Begin carries plain EventArgs, but the end of force-correct mode carries submission
		/// arguments.
		/// </summary>
		event EventHandler<AssessmentAnswerSubmittedEventArgs> EndForceCorrect;

		void EnableCheckMark();

		void DisableCheckMark();

		bool Visible { get; set; }

		double Width { get; }

		double Height { get; }

		Point Location {get;set;}

		List<string> AdditionalAudioOnTargetClick { get; set;}
		
		List<string> AdditionalAudioOnOptionClick { get; set;}

		string ForceCorrectTargetId { get; set; }

		string ForceCorrectOptionId { get; set; }
		//////////////////////////////////////////////////////////////////////////////
		// Interfaces for Showing/Hiding
		//////////////////////////////////////////////////////////////////////////////
		void ShowQuestion();

		void HideQuestion();

		/// <summary>
		/// Answers are addressed by a string id together with an integer id, and most per-answer
		/// calls below take the same pair.
		/// </summary>
		void ShowAnswer(string stringId, int id);

		void HideAnswer(string stringId, int id);

		void EnableAnswer(string stringId, int id);
		
		void DisableAnswer(string stringId, int id);
		
		void DisableTarget(string targetId, bool gray);
		
		void EnableTarget(string targetId, bool ungray);
		
		/// <summary>
		/// glow defaults to -1 here, unlike IAssessmentItem.Highlight, whose default is .30f.
		/// </summary>
		void HighlightAnswer(string stringId, int id, float glow = -1);

		void UnhighlightAnswer(string stringId, int id);
		
		void HighlightTarget(string targetId);
		
		void UnhighlightTarget(string targetId);

		void StartFlashingAnswer(string stringId, int id);
	
		void StopFlashingAnswer(string stringId, int id);

		void GrayAnswer(string stringId, int id);

		void UngrayAnswer(string stringId, int id);

		IAudio GetAnswerAudio(string stringId, int id);

		/// <summary>
		/// Takes a target id and an answer id rather than the string and integer pair, and returns
		/// a WaitEvent.
		/// </summary>
		WaitEvent SelectAnswer(string targetID, string answerID);

		/// <summary>
		/// id defaults to -1 when only the target id is given.
		/// </summary>
		IAssessmentItem GetTarget(string targetId, int id = -1);

		IAssessmentItem GetAnswer(string stringId, int id, bool useLastSelectedAnswer);

		IAssessmentItem GetTargetFromLastSelected();
		
		 //////////////////////////////////////////////////////////////////////////////
        // For evaluation
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Number of times that the student has tried to answer incorrectly.
        /// </summary>
		int IncorrectAttempts{ get;}

		/// <summary>
		/// Check mark calls mirror the answer calls: enable and disable, highlight and unhighlight,
		/// and start and stop flashing.
		/// </summary>
		void HighlightCheckmark();

		void UnhighlightCheckmark();

		void StartFlashingCheckMark();

		void StopFlashingCheckMark();

		IAudio GetQuestionAudio();

		List<IAssessmentItem> GetAllAnswers(string targetID = null, bool includeFinished = false);

		List<IAssessmentItem> GetAllTargets(bool includeFinished = false);

		void HighlightQuestion();

		void UnhighlightQuestion();
		
		/// <summary>
		/// EndClickToListenMode takes the same targets flag, and ClickToListenModeEnded is the
		/// matching event.
		/// </summary>
		void BeginClickToListenMode(bool targets = false);

		void EndClickToListenMode(bool targets = false);

		void StartBounceOptions();

		/// <summary>
		/// Force-correct mode is bracketed by this call and EndForceCorrectMode, alongside the
		/// BeginForceCorrect and EndForceCorrect events and the ForceCorrectTargetId and
		/// ForceCorrectOptionId properties.
		/// </summary>
		void BeginForceCorrectMode(bool useLastSelectedAnswer = false);

		void EndForceCorrectMode(IAssessmentItem item = null);

		/// <summary>
		/// Counterpart to StartBounceOptions.
		/// </summary>
		void EndBounceOptions();

		/// <summary>
		/// Takes a duration in milliseconds and returns a WaitEvent.
		/// </summary>
		WaitEvent LayoutOptions(int milliseconds);

		void Enable();

		void EndComponent();

		IButtonSprite CheckMark { get; }

		Point ScreenLocation { get; }

		ISprite Parent { get; }

		void PlayItemAudio(IAssessmentItem item, bool isOption);
	}
}
