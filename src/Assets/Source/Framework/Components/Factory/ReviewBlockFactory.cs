/*
 * Builds review blocks by merging a general block description with an optional per-item override.
 * It then constructs a ReviewBlock from the merged data, the dependencies captured by the
 * constructor, and the formatting data and parent given to the call, and calls Download on it
 * before returning it.
 */
using System.Collections.Generic;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory
{
	public class ReviewBlockFactory : IReviewBlockFactory
	{
		private readonly GameObjectBase _gameObject;
		private readonly IMediaSet _mediaSet;
		private readonly IAudioFactory _audioFactory;
		private readonly IRectangleFactory _rectangleFactory;
		private readonly IGraphicFactory _graphicFactory;
		private readonly IAnimationFactory _animationFactory;
		private readonly ITextFactory _textFactory;

		public ReviewBlockFactory(
			GameObjectBase gameObject, 
			IMediaSet mediaSet,
			IAudioFactory audioFactory, 
			IRectangleFactory rectangleFactory,
			IGraphicFactory graphicFactory, 
			IAnimationFactory animationFactory, 
			ITextFactory textFactory)
		{
			_gameObject = gameObject;
			_mediaSet = mediaSet;
			_audioFactory = audioFactory;
			_rectangleFactory = rectangleFactory;
			_graphicFactory = graphicFactory;
			_animationFactory = animationFactory;
			_textFactory = textFactory;
		}
			

		public IReviewBlock CreateReviewBlock(IReviewBlockData generalData, IReviewBlockData specificData, 
			List<IAssessmentItem> assessmentItems, GameObjectBase gameObject, IMediaSet mediaSet, 
			IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, 
			IAnimationFactory animationFactory, ITextFactory textFactory, ITextFormattingData textFormattingData, 
			ITextFormattingData additionalTextFormattingData, ISprite parent = null)
		{
			// Holds the data the block is built from. For SpriteSize and Location, Point.Origin
			// counts as unset, and for ItemLayoutRect a default Rect does; a specific value equal
			// to those falls back to the general one, so an override cannot place a block at
			// exactly the origin.
			IReviewBlockData finalReviewBlock;
			if (specificData == null)
			{
				// With no override, the general data is passed through unchanged.
				finalReviewBlock = generalData;
			}
			else
			{
				// ID always comes from specificData. Text, audio, sprite, skill and background
				// names take the general value only when the specific one is null. Audio type,
				// sprite type, both formatting settings and LayoutVertically always come from
				// generalData, so generalData must be non-null whenever specificData is. Example:
				// specific Text null and general Text "Read" gives Text "Read".
				finalReviewBlock = new ReviewBlockData
				{
					ID = specificData.ID,
					AdditionalText = specificData.AdditionalText ?? generalData.AdditionalText,
					Text = specificData.Text ?? generalData.Text,
					AudioName = specificData.AudioName ?? generalData.AudioName,
					AdditionalAudio = specificData.AdditionalAudio ?? generalData.AdditionalAudio,
					SpriteName = specificData.SpriteName ?? generalData.SpriteName,
					HighlightSpriteName = specificData.HighlightSpriteName ?? generalData.HighlightSpriteName,
					SkillName = specificData.SkillName ?? generalData.SkillName,
					AudioType = generalData.AudioType,
					AdditionalTextFormattingData = generalData.AdditionalTextFormattingData,
					SpriteType = generalData.SpriteType,
					TextFormattingData = generalData.TextFormattingData,
					LayoutVertically = generalData.LayoutVertically,
					BackgroundSpriteName = specificData.BackgroundSpriteName ?? generalData.BackgroundSpriteName,
					BackgroundHighlightSpriteName = specificData.BackgroundHighlightSpriteName ?? generalData.BackgroundHighlightSpriteName,
					SpriteSize = (specificData.SpriteSize != QuaviTix.Point.Origin) ? specificData.SpriteSize : generalData.SpriteSize,
					Location = (specificData.Location != QuaviTix.Point.Origin) ? specificData.Location : generalData.Location,
					ItemLayoutRect = (specificData.ItemLayoutRect != new QuaviTix.Rect()) ? specificData.ItemLayoutRect : generalData.ItemLayoutRect
				};
			}

			// The block is built from the fields set in the constructor, together with this call's
			// formatting data and optional parent.
			var reviewBlock = new ReviewBlock(finalReviewBlock, assessmentItems, _gameObject, _mediaSet, _audioFactory, 
				_rectangleFactory, _graphicFactory, _animationFactory, _textFactory, textFormattingData, 
				additionalTextFormattingData, parent);

			// Download is invoked on each block created here before it is returned.
			reviewBlock.Download();

			return reviewBlock;
		}
	}
}
