/*
 * Authoring data from which an assessment item is built: text with its formatting, audio names,
 * sprite names and layout hints. Audio and sprites are named by strings here, while
 * IAssessmentItem exposes them as IAudio and sprite objects.
 */
using System.Collections.Generic;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Enum;

namespace ValneRex.Components.CommonData
{
	public interface IAssessmentItemData
	{
		string ID { get; set; }
		string Text { get; set; }
		ITextFormattingData TextFormattingData { get;}
		string AdditionalText { get; }
		ITextFormattingData AdditionalTextFormattingData { get;}
		string AudioName { get; set;}

		/// <summary>
		/// Maps strings to audio names, where IAssessmentItem maps strings to IAudio.
		/// </summary>
		Dictionary<string, string> AdditionalAudio { get; set; }

		AudioType? AudioType { get; }
		string SkillName { get; }
		string SpriteName { get; set;}
		string HighlightSpriteName { get; set; }
		SpriteType? SpriteType { get; set; }
		Point SpriteSize { get; }
		bool LayoutVertically { get;}
		bool CenterInBackgroundSprite { get;}
		int LayoutBufferSize { get; }
		string BackgroundSpriteName { get; set;}
		string BackgroundHighlightSpriteName { get; set; }
	}
}
