/*
 * Holds the configuration for one template activity: instruction sets, audio instruction bundles
 * keyed by string, and question, progress and scoring options. It also defines enums for when an
 * instruction applies and how audio is resolved, compared and played. The constructor creates an
 * empty instruction list and an empty bundle dictionary but leaves the three option objects null
 * until they are assigned. GetActivityInstructions finds a set by its When value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using StringKeyedDictionary = System.Collections.Generic.Dictionary<string, string>;

namespace ValneRex.Framework {
	/// <summary>
	/// Encapsulates the data for the test activity.
	/// </summary>
	public class CommonTemplateActivityData
	{
		#region Enums
		/// <summary>
		/// GetActivityInstructions compares these values against InstructionSet.When.
		/// </summary>
		public enum InstructionType {
			None
			, SplashScreen
			, PreActivity
			, Feedback1
			, Feedback2
			, Feedback3
			, Reward
			, PostActivity,
			ActivityInstructions,
			Background,
			Backup,
			Literal,
			TimeOut,
			FirstTime,
			GetReady,
			Normal,
			Outro,
			ProgressNormal,
			Intro,
			Introduction
		};

		public enum KnownAudioBundleIDs
		{
			None
			, BackgoundAudio
			, Correct
			, Incorrect
			, Intro
			, Outro
			, PreQuestionAudio,
			QuestionCorrect,
			BackgroundMusic,
			PreQuestion,
			QuestionIncorrect
		}

		public enum ResolveAudioTo     
		{
			None
			, SkillName
			, TargetAudio
			, CorrectAnswerAudio
			, MediaName
			, One
		}

		public enum Conditions
		{
			None
			, LessThan
			, LessThanOrEqualTo
			, GreaterThan
			, GreaterThanOrEqualTo
			, EqualTo
		}

		public enum AudioPlayMethod
		{
			None
			, Sequence
			, Map
			, Random
			, PlayAllSequentially
			, PlayOnePerSceneInOrder
			, PlayOneRandomly
			, PlayOneItem
			, StopInterruptions
		}
		#endregion
		#region Fields
		private List<InstructionSet> _instructionSets;
		/// <summary>
		/// GetActivityInstructions enumerates this list with no null check, so assigning null makes
		/// that lookup throw.
		/// </summary>
		public List<InstructionSet> InstructionSets
		{
			get { return _instructionSets; }
			set { _instructionSets = value; }
		}

		private Dictionary<string, AudioInstructionBundle> _audioInstructionBundles;
		public Dictionary<string, AudioInstructionBundle> AudioInstructionBundles
		{
			get { return _audioInstructionBundles; }
			set { _audioInstructionBundles = value; }
		}

		private QuestionOptions _questionOptions;
		public QuestionOptions QuestionOptions
		{
			get { return _questionOptions; }
			set { _questionOptions = value; }
		}

		private ProgressOptions _progressOptions;
		public ProgressOptions ProgressOptions
		{
			get { return _progressOptions; }
			set { _progressOptions = value; }
		}

		private ScoringOptions _scoringOptions;
		public ScoringOptions ScoringOptions
		{
			get { return _scoringOptions; }
			set { _scoringOptions = value; }
		}
		#endregion

		public CommonTemplateActivityData()
		{
			InstructionSets = new List<InstructionSet>();
			// This uses the default string comparer, so bundle keys are case-sensitive.
			AudioInstructionBundles = new Dictionary<string, AudioInstructionBundle>(); 
		}
		/// <summary>
		/// Finds an <c>InstructionSet</c> in <c>this.InstructionSets</c> using
		/// an entry from <c>CommonTemplateActivityData.InstructionType</c>.
		/// </summary>
		public InstructionSet GetActivityInstructions( InstructionType instructionType )
		{
			// The scan is linear and runs in list order, and the first match is returned, so if
			// two sets share a When value, the later one is never found.
			foreach( InstructionSet instructionSet in InstructionSets ) {
				if( instructionSet.When == instructionType ) {
					return instructionSet;
				}
			} // End-of loop examining instruction sets
			
			// This is reached for an empty list or when no set matches, so callers must handle
			// null.
			return null;
		}
	}
}
