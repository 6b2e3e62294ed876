using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.SilabasPicaPica;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.SilabasPicaPica
{
	public class Pepper
	{
		private readonly IGraphic _image;

		public Pepper(IGraphic image, Point location)
		{
			_image = image;
			_image.Visible = false;
			_image.Location = location;
		}

		public WaitEvent PlayAnimation()
		{
			// Moves the reg point to the top centre and shifts Location right by half the width,
			// so the image stays in place on screen while it scales from its centre line.
			_image.RegPoint = new Point(_image.Width / 2, 0);
			_image.Location = new Point(_image.Width / 2 + _image.Location.X, _image.Location.Y);
			// The full size is captured before the shrink, because the grow-back tween needs it as
			// the end size.
			var originalWidth = _image.Width;
			var originalHeight = _image.Height;
			// Starts from 30x30 and grows back to full size over 500 ms, which gives the pop-in.
			// The image stays hidden until this shrink is done, so the full-size frame never
			// shows.
			_image.Resize(30, 30, true, true, false);
			_image.Visible = true;
			return _image.ResizeToAroundCenter(originalWidth, originalHeight, 500, EaseType.BackEaseIn);
		}

	}
	
	/// <summary>
	/// Manages an image of an iguana that has animation for blinking and rewards.
	/// </summary>
	public class Iguana : IDisposable
	{
		private readonly IGraphic _iguanaStill;
		private readonly IGraphic _iguanaEyes;
		private readonly IGraphic _iguanaLeftIris;
		private readonly IGraphic _iguanaRightIris;
		private readonly IAnimation _blinkAnimation;

		public IAnimation RewardAnimation { get; set; }

		public Iguana(IGraphic iguanaStill, IGraphic iguanaEyes, IGraphic iguanaLeftIris, IGraphic iguanaRightIris, IAnimation blinkAnimation )
		{
			// The image names for the iguana are set in the master activity class, and passed into this constructor.
			_iguanaStill = iguanaStill;
			_iguanaEyes = iguanaEyes;
			_iguanaLeftIris = iguanaLeftIris;
			_iguanaRightIris = iguanaRightIris;
			_blinkAnimation = blinkAnimation;

			_iguanaStill.Location = new Point(13, 179);
			_iguanaEyes.Location = new Point(59, 8);
			_iguanaLeftIris.Location = new Point(81, 29);
			_iguanaRightIris.Location = new Point(132, 23);

			_blinkAnimation.Location = new Point(57, 5);
			
			// Eyes at -2 and irises at -1 keep the irises drawn above the eye whites once they
			// share the body as parent.
			_iguanaEyes.ZIndex = -2;
			_iguanaLeftIris.ZIndex = -1;
			_iguanaRightIris.ZIndex = -1;
			// Parent the parts to the iguana body.
			_iguanaEyes.ChangeParentTo(_iguanaStill, false);//keepLocation:false
			_iguanaLeftIris.ChangeParentTo(_iguanaStill, false);//keepLocation:false
			_iguanaRightIris.ChangeParentTo(_iguanaStill, false);//keepLocation:false
			_blinkAnimation.ChangeParentTo(_iguanaStill, false);//keepLocation:false
			// The blink overlay stays hidden between plays; BlinkCompleted hides it again after
			// each one.
			_blinkAnimation.Visible = false;
			
			_blinkAnimation.Completed += BlinkCompleted;
		}

		public WaitEvent PlayRewardAnimation()
		{
			// The body is hidden because the reward animation draws the body itself. It is not
			// made visible again here, and RewardAnimation must be set before this is called.
			_iguanaStill.Visible = false; // The reward animation includes the body
			// This offset roughly cancels the body's own stage position (13, 179), so the
			// animation, parented to the body, lines up with the stage origin.
			RewardAnimation.Location = new Point(-13, -178.5);
			RewardAnimation.ZIndex = 1;
			RewardAnimation.ChangeParentTo(_iguanaStill, false);
			RewardAnimation.Visible = true;
			return RewardAnimation.Play(true);
		}

		public WaitEvent PlayBlinkAnimation()
		{
			_blinkAnimation.Visible = true;
			return _blinkAnimation.Play(true);
		}
		
		private void BlinkCompleted(object sender, EventArgs args)
		{
			_blinkAnimation.Visible = false;
		}

		public void Dispose()
		{
			// Unsubscribes before disposing, in case a blink is still playing and Completed would
			// otherwise fire on a disposed overlay. RewardAnimation is not disposed here.
			_blinkAnimation.Completed -= BlinkCompleted; // In the event that we haven't received the event.
			
			_iguanaStill.Dispose();
			_iguanaEyes.Dispose();
			_iguanaLeftIris.Dispose();
			_iguanaRightIris.Dispose();
			_blinkAnimation.Dispose();
		}
	}
	
	/// <summary>
	/// Manages the display of a final assessment word.
	/// </summary>
	public class AssessmentWord : IDisposable
	{		
		public readonly int _firstBlank;
		public readonly int _secondBlank;
		private Point _location;
		public IText TargetWord { get; set; }
		public IText PartiallyFilledWord1 { get; set; }
		public IText PartiallyFilledWord2 { get; set; }
		public IText[] IndividualLetters { get; set; }

		public Point Location
		{
			get { return _location; }
			set
			{
				_location = value;
				SetLocation(value);
			}
		}

		public double Width
		{
			get { return CalculateWidth();}
		}

		public AssessmentWord(SilabasPicaPica activity, string blank, string target)
		{
			// Assumes the blank holds exactly one "__" marker. If it is absent, IndexOf returns
			// -1, the second blank becomes 0, and every later use of _firstBlank indexes out of
			// range.
			_firstBlank = blank.IndexOf("__", StringComparison.Ordinal);
			// Each "_" of the "__" marker is its own entry in IndividualLetters, so the second
			// blank is always the character right after the first.
			_secondBlank = _firstBlank + 1;
			
			// One IText per character of the blank, so each underscore can be enabled, highlighted
			// and hit-tested on its own.
			IndividualLetters = new IText[blank.Length];
			for (int i = 0; i < blank.Length; i++)
			{
				IndividualLetters[i] = activity.InitializeText(blank[i].ToString());
				IndividualLetters[i].FontSize = 65;
			}
			
			TargetWord = activity.InitializeText(target);
			TargetWord.FontSize = 65;
			
			// Fills only the first underscore with the target's letter at the same position. This
			// relies on blank and target lining up character for character up to the blank; for
			// example, blank "pi__" and target "pica" give "pic_".
			PartiallyFilledWord1 = activity.InitializeText(blank.Replace("__", target[_firstBlank] + "_"));
			PartiallyFilledWord1.FontSize = 65;
			
			// Fills only the second underscore, so with the same example it shows "pi_a".
			PartiallyFilledWord2 = activity.InitializeText(blank.Replace("__", "_" + target[_secondBlank]));
			PartiallyFilledWord2.FontSize = 65;

			TargetWord.Visible = false;
			PartiallyFilledWord1.Visible = false;
			PartiallyFilledWord2.Visible = false;
		}

		private void SetLocation(Point value)
		{
			double currentX = 0;
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				IndividualLetters[i].Location = new Point(value.X + currentX, value.Y);

				// An underscore is advanced by a fixed 40 rather than by its measured width, so
				// the blanks keep a set size whatever the font reports. CalculateWidth uses the
				// same 40 so the two stay in step.
				if (IndividualLetters[i].GetText() == "_")
				{
					currentX += 40;
				}
				else
				{
					currentX += IndividualLetters[i].Width;	
				}
			}
			
			// The whole-word texts sit at the word's origin and are not laid out letter by letter.
			// They line up with the letters only as long as the font draws the joined text at the
			// same widths as the separate letters.
			TargetWord.Location = value;
			
			// All those should end up in the same place, since we're using .Location instead of .Move().
			PartiallyFilledWord1.Location = value;
			PartiallyFilledWord2.Location = value;
		}

		/// <summary>
		/// Walks every letter but the last, using 40 for underscores and for letters that report no
		/// width yet, for example before they are laid out. The last letter adds its NaturalWidth
		/// instead. Throws on an empty blank, because the final index is -1.
		/// </summary>
		private double CalculateWidth()
		{
			double totalWidth = 0;
			
			for (int i = 0; i < IndividualLetters.Length - 1; i++)
			{
				if (IndividualLetters[i].GetText() == "_")
				{
					totalWidth += 40;
				}
				else
				{
					if (IndividualLetters[i].Width > 0)
					{
						totalWidth += IndividualLetters[i].Width;	
					}
					else
					{
						totalWidth += 40;
					}
				}
			}

			// The last letter is measured by NaturalWidth rather than Width. Width of a letter may
			// not be reliable here, which the fallback above also shows.
			totalWidth += IndividualLetters[IndividualLetters.Length - 1].NaturalWidth;
			
			return totalWidth;
		}

		public void EnableFirstBlank()
		{
			IndividualLetters[_firstBlank].Enable();
		}

		public void EnableSecondBlank()
		{
			IndividualLetters[_secondBlank].Enable();
		}

		public void DisableFirstBlank()
		{
			IndividualLetters[_firstBlank].Disable();
		}

		public void DisableSecondBlank()
		{
			IndividualLetters[_secondBlank].Disable();
		}

		public void DisplayTargetWord()
		{
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				IndividualLetters[i].Visible = false;
			}
			PartiallyFilledWord1.Visible = false;
			PartiallyFilledWord2.Visible = false;
			TargetWord.Visible = true;
		}
		
		public void DisplayPartiallyFilledWord1()
		{
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				IndividualLetters[i].Visible = false;
			}
			PartiallyFilledWord2.Visible = false;
			TargetWord.Visible = false;
			PartiallyFilledWord1.Visible = true;
		}

		public void DisplayPartiallyFilledWord2()
		{
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				IndividualLetters[i].Visible = false;
			}
			PartiallyFilledWord1.Visible = false;
			TargetWord.Visible = false;
			PartiallyFilledWord2.Visible = true;
		}

		/// <summary>
		/// Helper method that indicates if a supplied letter is colliding with the first blank of the word.
		/// 
		/// If the blank disappears, this will always return false.
		/// </summary>
		/// <param name="letter"></param>
		/// <returns></returns>
		public bool IsCollidingWithFirstBlank(IText letter)
		{
			// A blank accepts a drop only while it is enabled and the partly filled word for that
			// blank is hidden. Once DisplayPartiallyFilledWord1 has run, this always returns
			// false, even if the letters are re-enabled.
			return IndividualLetters[_firstBlank].IsEnabled && !PartiallyFilledWord1.Visible && IndividualLetters[_firstBlank].IsCollidingWith(letter);
		}
		
		public bool IsCollidingWithSecondBlank(IText letter)
		{
			// Mirrors the first-blank check, gated on PartiallyFilledWord2 being hidden.
			return IndividualLetters[_secondBlank].IsEnabled && !PartiallyFilledWord2.Visible && IndividualLetters[_secondBlank].IsCollidingWith(letter);
		}

		public void HighlightFirstBlank()
		{
			// Highlights the underscore in whichever form of the word is showing: the joined text
			// and the separate letters are both marked, since only one of them is visible.
			PartiallyFilledWord1.HighlightText("_", 1);
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				// Finds the first underscore by scanning rather than using _firstBlank, so it
				// marks the first "_" character even if the blank has others before the "__"
				// marker.
				if (IndividualLetters[i].GetText() == "_")
				{
					IndividualLetters[i].Highlight();
					break;
				}
			}
		}
		
		public void HighlightSecondBlank()
		{
			PartiallyFilledWord2.HighlightText("_", 1);
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				if (IndividualLetters[i].GetText() == "_")
				{
					// The character after the first underscore is taken as the second blank,
					// matching how _secondBlank is derived.
					IndividualLetters[i + 1].Highlight();
					break;
				}
			}
		}

		public void UnhighlightBlanks()
		{
			PartiallyFilledWord1.UnHighlightAllText();
			PartiallyFilledWord2.UnHighlightAllText();
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				IndividualLetters[i].Unhighlight();
			}
		}

		public void Dispose()
		{
			TargetWord.Dispose();
			PartiallyFilledWord1.Dispose();
			PartiallyFilledWord2.Dispose();
			for (int i = 0; i < IndividualLetters.Length; i++)
			{
				IndividualLetters[i].Dispose();
			}
		}
	}
	
	/// <summary>
	/// Interprets JSON into an object containing specific data represented in that JSON.
	/// </summary>
	public class SilabasPicaPicaDataProvider
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;

		/// <summary>
		/// Default constructor that takes a dynamic data provider.
		/// </summary>
		/// <param name="dynamicDataProvider"></param>
		public SilabasPicaPicaDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Auxiliary constructor that takes a JSON file and a dynamic data provider.
		/// 
		/// This creates an instance with JSON pre-loaded.
		/// </summary>
		/// <param name="json"></param>
		/// <param name="dynamicDataProvider"></param>
		public SilabasPicaPicaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		/// <summary>
		/// Takes a dataset number in the form of an int and returns all the data necessary for the activity loaded in that dataset.
		/// 
		/// This ultimately returns an instance of the SilabasPicaPicaDatasetData class which is used throughout the activity.
		/// </summary>
		/// <param name="dataset"></param>
		/// <returns></returns>
		public SilabasPicaPicaDatasetData GetDatasetData(int dataset)
		{
			Dictionary<string, object> datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
			// Every dataset must have A, E, I, O and U entries, each with all five keys. A missing
			// key throws KeyNotFoundException, and the casts fail if a value is not a string.
			Dictionary<string, object> dataA = _dynamicDataProvider.ToDictionary(datasetJson["A"]); 
			Dictionary<string, object> dataE = _dynamicDataProvider.ToDictionary(datasetJson["E"]); 
			Dictionary<string, object> dataI = _dynamicDataProvider.ToDictionary(datasetJson["I"]); 
			Dictionary<string, object> dataO = _dynamicDataProvider.ToDictionary(datasetJson["O"]); 
			Dictionary<string, object> dataU = _dynamicDataProvider.ToDictionary(datasetJson["U"]); 
			
			SilabasPicaPicaDatasetData result = new SilabasPicaPicaDatasetData
			{
				DatasetNum = Convert.ToInt32(datasetJson["DatasetNum"]),
				Part2Consonant = (string)datasetJson["Part2Consonant"],
				
				A = new SilabasPicaPicaVowelData
				{
					Target = (string)dataA["Target"],
					Blank = (string)dataA["Blank"],
					Syllable = (string)dataA["Syllable"],
					Distractor1 = (string)dataA["Distractor1"],
					Distractor2 = (string)dataA["Distractor2"]
				},
				
				E = new SilabasPicaPicaVowelData
				{
					Target = (string)dataE["Target"],
					Blank = (string)dataE["Blank"],
					Syllable = (string)dataE["Syllable"],
					Distractor1 = (string)dataE["Distractor1"],
					Distractor2 = (string)dataE["Distractor2"]
				},

				I = new SilabasPicaPicaVowelData
				{
					Target = (string)dataI["Target"],
					Blank = (string)dataI["Blank"],
					Syllable = (string)dataI["Syllable"],
					Distractor1 = (string)dataI["Distractor1"],
					Distractor2 = (string)dataI["Distractor2"]
				},
				
				O = new SilabasPicaPicaVowelData
				{
					Target = (string)dataO["Target"],
					Blank = (string)dataO["Blank"],
					Syllable = (string)dataO["Syllable"],
					Distractor1 = (string)dataO["Distractor1"],
					Distractor2 = (string)dataO["Distractor2"]
				},
				
				U = new SilabasPicaPicaVowelData
				{
					Target = (string)dataU["Target"],
					Blank = (string)dataU["Blank"],
					Syllable = (string)dataU["Syllable"],
					Distractor1 = (string)dataU["Distractor1"],
					Distractor2 = (string)dataU["Distractor2"]
				},

				Part2 = new List<SilabasPicaPicaPart2Data>()
			};

			// Part2 items keep the JSON order, so the index passed to the GetPart2 methods is that
			// order.
			Dictionary<string, object>[] part2Array = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Part2"]);
			foreach (Dictionary<string, object> part2Item in part2Array)
			{
				result.Part2.Add(new SilabasPicaPicaPart2Data
				{
					Blank = (string) part2Item["Blank"],
					Vowel = (string) part2Item["Vowel"],
					Target = (string) part2Item["Target"]
				});
			}

			return result;
		}
		
		/// <summary>
		/// Gets the blank to use when playing Part 1 (Picture Display).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="vowel"></param>
		/// <returns></returns>
		public string GetPart1Blank(SilabasPicaPicaDatasetData data, string vowel)
		{
			string result = "";
			// The match is case-sensitive and only lowercase single vowels match. Any other input
			// returns an empty string rather than throwing. The same rule holds for the four
			// lookups below.
			switch (vowel)
			{
				case "a":
					result = data.A.Blank;
					break;
				
				case "e":
					result = data.E.Blank;
					break;
				
				case "i":
					result = data.I.Blank;
					break;
				
				case "o":
					result = data.O.Blank;
					break;
				
				case "u":
					result = data.U.Blank;
					break;
			}

			return result;
		}

		/// <summary>
		/// Gets the target to use when playing Part 1.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="vowel"></param>
		/// <returns></returns>
		public string GetPart1Target(SilabasPicaPicaDatasetData data, string vowel)
		{
			string result = "";
			switch (vowel)
			{
				case "a":
					result = data.A.Target;
					break;
				
				case "e":
					result = data.E.Target;
					break;
				
				case "i":
					result = data.I.Target;
					break;
				
				case "o":
					result = data.O.Target;
					break;
				
				case "u":
					result = data.U.Target;
					break;
			}

			return result;
		}

		/// <summary>
		/// Gets the syllable to use when playing Part 1.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="vowel"></param>
		/// <returns></returns>
		public string GetPart1Syllable(SilabasPicaPicaDatasetData data, string vowel)
		{
			string result = "";
			switch (vowel)
			{
				case "a":
					result = data.A.Syllable;
					break;
				
				case "e":
					result = data.E.Syllable;
					break;
				
				case "i":
					result = data.I.Syllable;
					break;
				
				case "o":
					result = data.O.Syllable;
					break;
				
				case "u":
					result = data.U.Syllable;
					break;
			}

			return result;
		}

		/// <summary>
		/// Gets the Distractor1 to use when playing Part 1.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="vowel"></param>
		/// <returns></returns>
		public string GetPart1Distractor1(SilabasPicaPicaDatasetData data, string vowel)
		{
			string result = "";
			switch (vowel)
			{
				case "a":
					result = data.A.Distractor1;
					break;
				
				case "e":
					result = data.E.Distractor1;
					break;
				
				case "i":
					result = data.I.Distractor1;
					break;
				
				case "o":
					result = data.O.Distractor1;
					break;
				
				case "u":
					result = data.U.Distractor1;
					break;
			}

			return result;
		}
		
		/// <summary>
		/// Gets the Distractor2 to use when playing Part 1.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="vowel"></param>
		/// <returns></returns>
		public string GetPart1Distractor2(SilabasPicaPicaDatasetData data, string vowel)
		{
			string result = "";
			switch (vowel)
			{
				case "a":
					result = data.A.Distractor2;
					break;
				
				case "e":
					result = data.E.Distractor2;
					break;
				
				case "i":
					result = data.I.Distractor2;
					break;
				
				case "o":
					result = data.O.Distractor2;
					break;
				
				case "u":
					result = data.U.Distractor2;
					break;
			}

			return result;
		}

		/// <summary>
		/// Gets the blank to use when playing a Part 2 item indicated by the provided index.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetPart2Blank(SilabasPicaPicaDatasetData data, int index)
		{
			// The index must be within 0 to Part2.Count-1, or List throws
			// ArgumentOutOfRangeException.
			return data.Part2[index].Blank;
		}

		/// <summary>
		/// Gets the target to use when playing a Part 2 item indicated by the provided index.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetPart2Target(SilabasPicaPicaDatasetData data, int index)
		{
			return data.Part2[index].Target;
		}

		public string GetPart2Vowel(SilabasPicaPicaDatasetData data, int index)
		{
			return data.Part2[index].Vowel;
		}
		
		/// <summary>
		/// Given an index, 0-9, this gets the location to place the pepper for the Pepper Game.
		/// 
		/// If the provided index is larger than 9, the method returns Point.Origin.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Point GetPepperLocation(int index)
		{
			Point result = Point.Origin;
			
			// Negative indexes also fall through to Point.Origin, not only those above 9.
			switch (index)
			{
				case 0:
					result = new Point(5, 93);
					break;
				
				case 1:
					result = new Point(173, 63);
					break;

				case 2:
					result = new Point(565, 47);
					break;

				case 3:
					result = new Point(722, 84);
					break;

				case 4:
					result = new Point(78, 215);
					break;

				case 5:
					result = new Point(160, 290);
					break;

				case 6:
					result = new Point(563, 303);
					break;

				case 7:
					result = new Point(655, 214);
					break;

				case 8:
					result = new Point(25, 408);
					break;

				case 9:
					result = new Point(718, 395);
					break;
			}

			return result;
		}

		/// <summary>
		/// Converts a number, 0-5, into a string containing a name for the final assessment's pepper to copy.
		/// 
		/// Example:
		/// GetAssessmentPepperName(0) returns "darkgreen_chili"
		/// 
		/// If the provided integer is outside the range 0-5, the method returns an empty string instead.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetAssessmentPepperName(int index)
		{
			string result = "";
			// Index 0 to 5 runs from dark green to red, the same colour order as the reward
			// animations, which are offset by one.
			switch (index)
			{
				case 0:
					result = "darkgreen_chili";
					break;

				case 1:
					result = "lightgreen_chili";
					break;

				case 2:
					result = "yellow_chili";
					break;

				case 3:
					result = "orange_chili";
					break;

				case 4:
					result = "orangered_chili";
					break;

				case 5:
					result = "red_chili";
					break;
			}

			return result;
		}

		/// <summary>
		/// Given an index, 0-5, this returns a location to place a pepper before the final assessment.
		/// 
		/// If the provided index is outside the range 0-5, this method returns Point.Origin.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Point GetAssessmentPepperLocation(int index)
		{
			Point result = Point.Origin;
			switch (index)
			{
				case 0:
					result = new Point(151, 403);
					break;
				
				case 1:
					result = new Point(207, 403);
					break;
				
				case 2:
					result = new Point(262, 403);
					break;
				
				case 3:
					result = new Point(318, 403);
					break;
				
				case 4:
					result = new Point(373, 403);
					break;
				
				case 5:
					result = new Point(429, 403);
					break;
			}

			return result;
		}

		/// <summary>
		/// Given an int from 0-6, this method returns the name of the corresponding reward animation.
		/// 
		/// This is eventually played in the final assessment, depending on the user's score.
		/// If the provided integer is outside the range 0-6, this method returns an empty string.
		/// </summary>
		/// <param name="numberCorrect"></param>
		/// <returns></returns>
		public string GetRewardAnimation(int numberCorrect)
		{
			string result = "";
			// A score of n picks the animation for the colour at assessment pepper index n-1, and
			// 0 picks the animation with no chili. For example, 3 correct gives
			// "yellow_chili_anim", matching pepper index 2.
			switch (numberCorrect)
			{
				case 0:
					result = "no_chili_anim";
					break;
				
				case 1:
					result = "darkgreen_chili_anim";
					break;
				
				case 2:
					result = "lightgreen_chili_anim";
					break;
				
				case 3:
					result = "yellow_chili_anim";
					break;
				
				case 4:
					result = "orange_chili_anim";
					break;
				
				case 5:
					result = "orangered_chili_anim";
					break;
				
				case 6:
					result = "red_chili_anim";
					break;
			}

			return result;
		}
	}
}
