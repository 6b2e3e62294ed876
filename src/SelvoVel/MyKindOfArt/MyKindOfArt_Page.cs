/*
 * Builds one page of a story for this activity and controls its narration highlighting. The
 * constructor takes the page's text slices, positions and artwork from the dataset and coordinate
 * data, then leaves every sprite hidden. ShowPage reveals only the graphic and body text; the
 * title and flourish stay hidden until a caller sets them visible. PlayTitleAudio and
 * PlayTextAudio start narration through the state manager and highlight each word as its audio cue
 * point arrives.
 */
using System;
using System.Collections.Generic;

namespace SelvoVel.MyKindOfArt
{
    public class MyKindOfArt_Page
    {
        /// <summary>
        /// Ascending layer values. Title, flourish and body text use PageZIndex + 1 so they sit
        /// just above the page illustration.
        /// </summary>
        public const int OpenBookZIndex = 10;
        public const int PageZIndex = 20;
        public const int GlossBoxZIndex = 30;
        public const int VennZIndex = 40;

        readonly Activity _activity;


        /// <summary>
        /// Counts how many cue points for each word have arrived in the current text box, so a
        /// repeated word highlights its next occurrence rather than its first. It is reset on each
        /// new box and each PlayTextAudio call.
        /// </summary>
        Dictionary<string, int> _textWordInstances;

        /// <summary>
        /// The title text 
        /// </summary>
        public Interface.Sprites.IText Title { get; set; }

        /// <summary>
        /// The title audio 
        /// </summary>
        public Interface.Sprites.IAudio TitleAudio;

        /// <summary>
        /// The Flourish
        /// </summary>
        public Interface.Sprites.IGraphic Flourish { get; set; }

        /// <summary>
        /// The text content for the body of the pages
        /// </summary>
        public List<Interface.Sprites.IText> TextContent { get; set; }

        /// <summary>
        ///  The audio playing over the page
        /// </summary>
        public Interface.Sprites.IAudio TextAudio { get; set; }

        /// <summary>
        /// The words that will have the glossary definition on rollover
        /// </summary>
        public List<string> GlossaryWords { get; set; }

        /// <summary>
        /// The words that should be displayed in bold
        /// </summary>
        public List<string> BoldWords { get; set; }

        /// <summary>
        /// The illustrations that go on the pages
        /// </summary>
        public Interface.Sprites.IGraphic PageGraphic { get; set; }

        /// <summary>
        /// storyNum and page are 1-based; they are reduced by one to index the dataset and
        /// coordinate lists.
        /// </summary>
        public MyKindOfArt_Page(Activity activity, int dataSetNum, int storyNum, int page, Common.DynamicDataPOCOs.MyKindOfArtDatasetData datasetData)
        {
            _activity = activity;
            _textWordInstances = new Dictionary<string, int>();
            List<MyKindOfArtData.StoryData> coordinateData = MyKindOfArtData.GetCoordinateData(dataSetNum);

            Common.Point titlePosition = new Common.Point(50, 15);
            Title = _activity.InitializeText(datasetData.Titles[storyNum - 1].Title, 300, 75, titlePosition, null, 24);
            Title.FontFamily = Common.FontFamily.Arial;
            Title.FontSize = 28;
            Title.ZIndex = 20 + 1;
            Title.WordWrap = true;
            Title.TextAlignment = Common.TextAlignment.Center;
            TitleAudio = _activity.InitializeAudio(string.Format("Title{0}Audio", storyNum), Interface.Enum.AudioType.Narration, Interface.Enum.AudioRequirement.Mandatory, true);
            Flourish = _activity.InitializeGraphic("flourish");
            // Places the flourish below the title's rendered height, offset 107 right of the title
            // origin.
            Flourish.Location = titlePosition + new Common.Point(107, Title.NaturalHeight + 20);
            Flourish.ZIndex = 20 + 1;

            TextContent = new List<Interface.Sprites.IText>();
            TextAudio = _activity.InitializeAudio(string.Format("Story{0}DefAudio{1}", storyNum, page), Interface.Enum.AudioType.Narration, Interface.Enum.AudioRequirement.Mandatory, true);
            int initialTextIndex = 0;
            // Texts for all pages of a story sit in one flat StoryText list, so this page's first
            // text index is the count of text boxes on earlier pages. For example, for page 3
            // where pages 1 and 2 hold 2 and 1 boxes, texts start at index 3.
            for (int i = 0; i < page - 1; i++)
            {
                initialTextIndex += coordinateData[storyNum - 1].Pages[i].TextPositions.Count;
            }
            int numText = coordinateData[storyNum - 1].Pages[page - 1].TextPositions.Count;
            for (int i = 0; i < numText; i++)
            {
                Common.Point textPosition = coordinateData[storyNum - 1].Pages[page - 1].TextPositions[i];
                string text = datasetData.Stories[storyNum - 1].StoryText[initialTextIndex + i];
                TextContent.Add(_activity.InitializeText(text, 300, 600, textPosition, null, 20));
                TextContent[i].FontFamily = Common.FontFamily.Arial_Narrow;
                TextContent[i].VerticalContentAlignment = Common.VerticalContentAlignment.Top;
                TextContent[i].TextAlignment = Common.TextAlignment.Left;
                TextContent[i].ZIndex = 20 + 1;
            }

            GlossaryWords = new List<string>();
            BoldWords = new List<string>();

            // Each glossary entry adds its Word to GlossaryWords and its WordText to BoldWords, so
            // both lists share order and length.
            foreach (var gloss in datasetData.Stories[storyNum - 1].GlossaryWords)
            {
                string word = gloss.Word;
                GlossaryWords.Add(word);
                BoldWords.Add(gloss.WordText);
            }

            PageGraphic = _activity.InitializeGraphic(string.Format("Title{0}Graphic{1}", storyNum, page));
            PageGraphic.Location = coordinateData[storyNum - 1].Pages[page - 1].GraphicPosition;
            PageGraphic.ZIndex = PageZIndex;
            // Every sprite starts hidden; the caller decides when to show the page.
            HidePage();
        }

        public void HidePage()
        {
            Title.Visible = false;
            Flourish.Visible = false;
            PageGraphic.Visible = false;
            foreach (Interface.Sprites.IText text in TextContent)
                text.Visible = false;

        }

        /// <summary>
        /// Does not touch Title or Flourish, which HidePage hides.
        /// </summary>
        public void ShowPage()
        {
            PageGraphic.Visible = true;
            foreach (Interface.Sprites.IText text in TextContent)
                text.Visible = true;
        }

        public void PlayTitleAudio()
        {
      Title.SetHighlightColor(Common.Colors.Orange);
            TitleAudio.CuePointReached += OnTitleAudioOnCuePointReached;
            TitleAudio.Stopped +=
                delegate(object s, Interface.Sprites.AudioEventArgs e) { Title.UnHighlightAllText(); };
            _activity.StateManager.WaitFor(_activity.AudioManager.PlayInstruction(TitleAudio, false));
        }

        private void OnTitleAudioOnCuePointReached(object s, Interface.Primitives.CuePointReachedEventArgs e)
        {
            Title.UnHighlightAllText();
            // Highlights the first occurrence of the cue word after clearing the previous one.
            Title.HighlightText(e.Text, 1, true, true, true, 0);
        }

        public void PlayTextAudio()
        {
            foreach (Interface.Sprites.IText text in TextContent)
            {
                text.SetHighlightColor(Common.Colors.Orange);
            }
            int boxNum = 0;
            _textWordInstances.Clear();

            // A local function so it can capture boxNum, which tracks the text box that narration
            // has reached across cue points.
            void OnTextAudioOnCuePointReached(object s, Interface.Primitives.CuePointReachedEventArgs e)
            {
                // Clears the current box before the next word, so at most one word is lit.
                UnhighlightAllWords(boxNum);
                if (_textWordInstances.ContainsKey(e.Text))
                    _textWordInstances[e.Text] = _textWordInstances[e.Text] + 1;
                else
                    _textWordInstances[e.Text] = 1;

                // The nth cue for a word highlights its nth occurrence in the box. If the box
                // holds "art" twice, a third "art" cue is not found there.
                bool found = TextContent[boxNum].HighlightText(e.Text, _textWordInstances[e.Text], true, true, true);
                // A miss means narration has moved past this box: move to the next box, restart
                // counts with this word at 1 and highlight it there. The bounds check stops
                // highlighting once all boxes are passed.
                if (!found)
                {
                    boxNum++;
                    _textWordInstances.Clear();
                    _textWordInstances[e.Text] = 1;
                    if (boxNum < TextContent.Count)
                        TextContent[boxNum].HighlightText(e.Text, _textWordInstances[e.Text], true, true, true);
                }
            }

            TextAudio.CuePointReached += OnTextAudioOnCuePointReached;
            TextAudio.Stopped += OnTextAudioStopped;

            // Removes both handlers so a later PlayTextAudio call does not stack duplicates, then
            // clears highlights in the first two boxes.
            void OnTextAudioStopped(object s, Interface.Sprites.AudioEventArgs e)
            {
                TextAudio.CuePointReached -= OnTextAudioOnCuePointReached;
                TextAudio.Stopped -= OnTextAudioStopped;
                UnhighlightAllWords(0);
                UnhighlightAllWords(1);
            }
            _activity.StateManager.WaitFor(_activity.AudioManager.PlayInstruction(TextAudio, false));
        }

        private void UnhighlightAllWords(int textBoxNum)
        {
            // Indices outside the list are ignored, so callers may pass 0 and 1 even when the page
            // has fewer boxes.
            if (textBoxNum < TextContent.Count && textBoxNum >= 0)
            {
                TextContent[textBoxNum]?.UnHighlightAllText();
            }
        }
    }
}
