/*
 * Holds one fill-in-the-blank question: the target word, its distractors, the sentence with a
 * blank, an optional redo sentence for a retry, and audio clips named after the question number.
 * The constructor builds texts and audio through the factories. Setup then formats and places the
 * selected sentence, starts audio downloads on a first attempt, deals the words onto the soccer
 * balls and clears the cached blank rectangle. Show, fade and hit-test methods later act on
 * whichever sentence AnsweredIncorrectly selects. Setup positions only that sentence, so the flag
 * should not change between Setup and Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.WordCup
{
    public class WordCupQuestion
    {
        public IText Target { get; set; }
        public IText SentenceWithBlank { get; set; }
        public IText CompletedSentence { get; set; }
        public List<IText> Distractors { get; set; }
        public IAudio TargetAudio { get; set; }
        public IAudio TargetDefinitionAudio { get; set; }
        public IAudio SentenceWithBlankAudio { get; set; }
        public IAudio CompletedSentenceAudio { get; set; }
        public bool AnsweredIncorrectly { get; set; }
        public IText RedoSentenceWithBlank { get; set; }

        /// <summary>
        /// The sentence of a retry: the redo sentence, or the first one when the data gives none.
        /// </summary>
        public IText RedoSentence
        {
            get { return RedoSentenceWithBlank ?? SentenceWithBlank; }
        }

        /// <summary>
        /// Only its length is used: its 12 characters give a run of 12 underscores for each blank
        /// in CreateSentenceBlanks.
        /// </summary>
        public static readonly String LONGESTWORD = "streetlights";
        /// <summary>
        /// Cached screen rectangle of the blank; a zero width or height means it has not been
        /// measured yet.
        /// </summary>
        private Rect _blankRect;

        public WordCupQuestion(ITextFactory textFactory, IAudioFactory audioFactory, IMediaSet mediaSet,
            int questionNumber, string targetWord, string sentenceWithBlank,
            List<string> distractors, string redoSentenceWithBlank = null)
        {
            // The target and each distractor are trimmed here, and the redo sentence is trimmed
            // below, but sentenceWithBlank is blanked as given.
            targetWord = targetWord.Trim();
            Target = CreateText(textFactory, targetWord);
            // Audio names join the 1-based number to a suffix; for example, question 3 uses
            // question3Target, question3BlankSentence and question3TargetDef.
            TargetAudio = CreateAudio(audioFactory, mediaSet, "question" + questionNumber + "Target", AudioType.Mp3);
            Distractors = new List<IText>();
            for (int x = 0; x < distractors.Count; x++)
            {
                Distractors.Add(CreateText(textFactory, distractors[x].Trim()));
            }
            SentenceWithBlank = CreateText(textFactory, CreateSentenceBlanks(sentenceWithBlank));
            SentenceWithBlankAudio = CreateAudio(audioFactory, mediaSet, "question" + questionNumber + "BlankSentence", AudioType.Mp3);

            // Only question 1 gets completed-sentence audio; for any other number
            // CompletedSentenceAudio stays null, and SetupAudio skips it.
            if (questionNumber == 1)
                CompletedSentenceAudio = CreateAudio(audioFactory, mediaSet, "question" + questionNumber + "FullSentence", AudioType.Mp3);
            TargetDefinitionAudio = CreateAudio(audioFactory, mediaSet, "question" + questionNumber + "TargetDef", AudioType.Mp3);

            // Without a redo sentence, RedoSentenceWithBlank stays null, and the retry
            // falls back to SentenceWithBlank whenever AnsweredIncorrectly is set.
            if (redoSentenceWithBlank != null)
            {
                RedoSentenceWithBlank = CreateText(textFactory,
                                                   CreateSentenceBlanks(redoSentenceWithBlank.Trim()));
            }
        }

        private IAudio CreateAudio(IAudioFactory audioFactory, IMediaSet mediaSet, String audioName, AudioType audioType)
        {
            return audioFactory.Create(mediaSet, audioName, audioType);
        }

        private IText CreateText(ITextFactory textFactory, String text)
        {
            return textFactory.Create(text);
        }

        public WaitEvent[] Setup(Point sentencePoint, Point soccerBallPoint, List<SoccerBall> soccerBalls, double ballBuffer, IRandomFactory randomFactory)
        {
            List<WaitEvent> waitList = new List<WaitEvent>();
            // The retry branch starts no downloads, so the returned array is empty; it only hides,
            // places and formats the redo sentence.
            if (AnsweredIncorrectly)
            {
                RedoSentence.Visible = false;
                RedoSentence.Location = sentencePoint;
                FormatText(RedoSentence);
            }
            else
            {
                // A first attempt formats the sentence and collects the audio download events for
                // the caller to wait on. It then keeps the sentence hidden at sentencePoint until
                // Show or FadeInSentence.
                FormatText(SentenceWithBlank);
                waitList.AddRange(SetupAudio());
                SentenceWithBlank.Visible = false;
                SentenceWithBlank.Location = sentencePoint;
            }
            SetupSoccerBalls(soccerBalls, ballBuffer, soccerBallPoint, randomFactory);
            // Resetting the cache makes the next GetBlankRect call measure the sentence at its new
            // location instead of reusing the previous rectangle.
            _blankRect = new Rect(0,0,0,0);
            return waitList.ToArray();
        }

        public bool CurrentSentenceNeedsCapitilizationForAnswer()
        {
            // True when the first non-space character is the blank, e.g. '  ____ is red.' gives
            // true, so the answer begins the sentence.
            return StartOfSentenceIsGivenCharacter(GetCurrentSentence(), '_');
        }

        private string GetCurrentSentence()
        {
            if (AnsweredIncorrectly)
            {
                return RedoSentence.GetText();
            }
            return SentenceWithBlank.GetText();
        }

        /// <summary>
        /// Checks to see if the first letter in a sentence (pretending there are no spaces at the start) is the given character.
        /// </summary>
        /// <param name="sentence">Sentence to check</param>
        /// <param name="character">Character that should be the first character</param>
        /// <returns>true if the given sentence starts with the character, false otherwise</returns>
        public static bool StartOfSentenceIsGivenCharacter(string sentence, char character)
        {
            int index = 0;
            for (; index < sentence.Length; index++)
            {
                if (sentence[index] != ' ')
                    break;
            }
            return sentence[index] == character;
        }

        private void SetupSoccerBalls(List<SoccerBall> soccerBalls, double ballBuffer, Point soccerBallPoint, IRandomFactory randomFactory)
        {
            // Texts left from the last round are detached from their balls before the current
            // words are attached.
            foreach (var soccerBall in soccerBalls)
            {
                if (soccerBall.BallText != null)
                {
                    soccerBall.BallText.ChangeParentTo(null);
                    soccerBall.BallText = null;
                }
            }
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                // Before shuffling, ball 0 gets the target and ball x gets distractor x-1. The
                // list may therefore hold at most one ball more than there are distractors, which
                // is three balls with two distractors.
                if (x == 0)
                {
                    soccerBalls[x].IsTarget = true;
                    soccerBalls[x].BallText = Target;
                }
                else
                {
                    soccerBalls[x].IsTarget = false;
                    soccerBalls[x].BallText = Distractors[x - 1];
                }
                // Words are shown in lower case by changing the Target and distractor texts
                // themselves, not copies.
                soccerBalls[x].BallText.SetText(soccerBalls[x].BallText.GetText().ToLower());
                soccerBalls[x].BallText.VerticalContentAlignment = VerticalContentAlignment.Center;
                soccerBalls[x].Hide();
            }
            // Shuffling after assignment randomises where the target lands; IsTarget moves with
            // each ball, not with its index.
            soccerBalls.Shuffle(randomFactory);
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                // Balls are laid out left to right from soccerBallPoint in shuffled order; with
                // ball width 100 and buffer 20 they sit at X offsets 0, 120 and 240.
                soccerBalls[x].Location = new Point(soccerBallPoint.X + x * (soccerBalls[x].Ball.Width + ballBuffer), soccerBallPoint.Y);
            }
        }

        private WaitEvent[] SetupAudio()
        {
            List<WaitEvent> waitList = new List<WaitEvent>();
            waitList.Add(TargetAudio.Download());
            waitList.Add(SentenceWithBlankAudio.Download());
            if (CompletedSentenceAudio != null)
                waitList.Add(CompletedSentenceAudio.Download());
            waitList.Add(TargetDefinitionAudio.Download());

            return waitList.ToArray();
        }

        private void FormatText(IText sentenceWithBlank)
        {
            sentenceWithBlank.SetColor(Colors.Black);
            sentenceWithBlank.Unhighlight();
            sentenceWithBlank.Height = 240d;
            sentenceWithBlank.Width = 730d;
            sentenceWithBlank.WordWrap = true;
            sentenceWithBlank.FontSize = 38d;
            sentenceWithBlank.ZIndex = 10;
            sentenceWithBlank.VerticalContentAlignment = VerticalContentAlignment.Center;
            sentenceWithBlank.TextAlignment = TextAlignment.Left;
        }

        /// <summary>
        /// Replaces '_word' with one '_' for each letter of the longest possible word.
        /// This has been done to format the sentence (place the '_' blank) so
        /// that when the word is filled in the user does not need to re-scroll the 
        /// question sentence to the next formatting line.
        /// </summary>
        /// <param name="sentenceWithBlank">The sentence containing the blank</param>
        /// <returns>The sentence containing formatted blanks to the size of the longest possible word</returns>
        private string CreateSentenceBlanks(string sentenceWithBlank)
        {
            // Every character of LONGESTWORD becomes an underscore, so 'The _lamp is on' becomes
            // 'The ____________ is on'. The lookbehind leaves an underscore alone when a letter,
            // digit or underscore comes before it.
            String replacement = Regex.Replace(LONGESTWORD, ".", "_");
            //Replace only applies to words that start with '_'
            return Regex.Replace(sentenceWithBlank, @"(?<!\w)_\w+", replacement);
        }

        public bool IsInBlank(Point position, double buffer)
        {
            var blankRect = GetBlankRect();
            // The blank rectangle is grown by buffer on every side and compared strictly. With
            // blank X 100, width 200 and buffer 10, a point is inside only when its X lies
            // strictly between 90 and 310.
            return blankRect.X - buffer < position.X && blankRect.X + blankRect.Width + buffer > position.X &&
                blankRect.Y - buffer < position.Y && blankRect.Y + blankRect.Height + buffer > position.Y;
        }

        public Rect GetBlankRect()
        {
            var sentence = AnsweredIncorrectly ? RedoSentence : SentenceWithBlank;
            // The rectangle is measured on the first call after Setup and then cached, so later
            // moves of the sentence are not reflected until the next Setup.
            if (_blankRect.Height == 0 || _blankRect.Width == 0)
            {
                var text = sentence.GetText();
                // The width spans from the first underscore to the position just past the last
                // one, so a single run of underscores covers the whole blank; the height is the
                // text's NaturalHeight.
                var firstCharacterLocation = sentence.ConvertPositionToLocation(text.IndexOf("_"));
                var lastCharacterLocation = sentence.ConvertPositionToLocation(text.LastIndexOf("_") + 1);
                _blankRect.X = firstCharacterLocation.X;
                _blankRect.Y = firstCharacterLocation.Y;
                _blankRect.Width = lastCharacterLocation.X - firstCharacterLocation.X;
                _blankRect.Height = sentence.NaturalHeight;
                // The character locations are treated as relative to the text, so adding the
                // sentence's Location gives screen coordinates.
                _blankRect.X += sentence.Location.X;
                _blankRect.Y += sentence.Location.Y;
            }

            return _blankRect;
        }

        public Rect GetSentenceRect()
        {
            // Unlike GetBlankRect this is measured on every call, and its width runs from the
            // location of the first character to that of the last character.
            var sentence = AnsweredIncorrectly ? RedoSentence : SentenceWithBlank;
            Rect sentenceRect = new Rect();
            var text = sentence.GetText();
            var firstCharacterLocation = sentence.ConvertPositionToLocation(0);
            var lastCharacterLocation = sentence.ConvertPositionToLocation(text.Length - 1);
            sentenceRect.X = firstCharacterLocation.X;
            sentenceRect.Y = firstCharacterLocation.Y;
            sentenceRect.Width = lastCharacterLocation.X - firstCharacterLocation.X;
            sentenceRect.Height = sentence.NaturalHeight;
            sentenceRect.X += sentence.Location.X;
            sentenceRect.Y += sentence.Location.Y;
            return sentenceRect;
        }
        
        public void Show(List<SoccerBall> soccerBalls)
        {
            //Soccer Balls Appear
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                soccerBalls[x].Show();
            }
            // Show reveals both the balls and the selected sentence, and FadeInSoccerBalls calls
            // it, so fading in the balls also makes the sentence visible.
            if(AnsweredIncorrectly)
            {
                RedoSentence.Visible = true;
            }
            else
            {
                SentenceWithBlank.Visible = true;
            }
        }

        public void Hide(List<SoccerBall> soccerBalls)
        {
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                soccerBalls[x].Hide();
            }
            // Both sentences are hidden whatever AnsweredIncorrectly says, which covers whichever
            // one was shown; the check is needed because the redo sentence is optional.
            if (RedoSentenceWithBlank != null)
            {
                RedoSentenceWithBlank.Visible = false;
            }
            SentenceWithBlank.Visible = false;
        }

        public void EnableSoccerBalls(List<SoccerBall> soccerBalls, bool enableDistractors)
        {
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                // When enableDistractors is false, only the target ball is enabled; distractors
                // keep their current state, so DisableSoccerBalls beforehand is what locks them.
                if(enableDistractors || soccerBalls[x].IsTarget) soccerBalls[x].Ball.Enable();
            }
        }

        public void DisableSoccerBalls(List<SoccerBall> soccerBalls)
        {
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                soccerBalls[x].Ball.Disable();
            }
        }

        public WaitEvent[] FadeOut(int miliseconds, List<SoccerBall> soccerBalls)
        {
            List<WaitEvent> waitList = new List<WaitEvent>();
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                // A ball may return several wait events; as in Hide, both sentences fade whatever
                // AnsweredIncorrectly says.
                waitList.AddRange(soccerBalls[x].FadeOut(miliseconds));
            }
            if (RedoSentenceWithBlank != null)
            {
                
                waitList.Add(RedoSentenceWithBlank.FadeOut(miliseconds));
            }
            waitList.Add(SentenceWithBlank.FadeOut(miliseconds));
            return waitList.ToArray();
        }

        public WaitEvent[] FadeInSoccerBalls(int miliseconds, List<SoccerBall> soccerBalls)
        {
            List<WaitEvent> waitList = new List<WaitEvent>();
            Show(soccerBalls);
            for (int x = 0; x < soccerBalls.Count; x++)
            {
                waitList.AddRange(soccerBalls[x].FadeIn(miliseconds));
            }
            return waitList.ToArray();
        }

        public WaitEvent[] FadeInSentence(int miliseconds)
        {
            List<WaitEvent> waitList = new List<WaitEvent>();
            if(AnsweredIncorrectly)
            {
                waitList.Add(RedoSentence.FadeIn(miliseconds));
            }
            else
            {
                waitList.Add(SentenceWithBlank.FadeIn(miliseconds));
            }
            return waitList.ToArray();
        }
    }
}
