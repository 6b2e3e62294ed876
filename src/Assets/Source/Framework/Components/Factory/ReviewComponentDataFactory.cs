/*
 * Builds review component data from a JSON string. The injected dynamic data provider parses the
 * string into a dictionary, then deserializes the text formatting, the additional text formatting
 * and the general block data from their keys. Optional per-block entries are deserialized into the
 * nested POCO type and copied field by field into ReviewBlockData, so the returned list holds only
 * that type. The provider must be supplied at construction, and Create keeps no state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.Components.CommonData;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using Point = QuaviTix.Point;
using Rect = QuaviTix.Rect;

namespace Assets.Source.Framework.Components.Factory
{
	/// <summary>
	/// Apart from the injected provider, Create works only on locals, so one instance can serve
	/// repeated calls.
	/// </summary>
	public class ReviewComponentDataFactory : IReviewComponentDataFactory
	{
		/// <summary>
		/// Target type for each "reviewBlocks" JSON entry. Its values are copied into
		/// ReviewBlockData below, so the result uses the same type as the general data.
		/// </summary>
		public class ReviewBlockPOCO : IAssessmentItemData, IReviewBlockData
		{
			public string ID { get; set; }
			public string Text { get; set; }
			public ITextFormattingData TextFormattingData { get; private set; }
			public string AdditionalText { get; private set; }
			public ITextFormattingData AdditionalTextFormattingData { get; private set; }
			public string AudioName { get; set; }
			public Dictionary<string, string> AdditionalAudio { get; set; }
			public AudioType? AudioType { get; private set; }
			public string SkillName { get; private set; }
			public string SpriteName { get; set; }
			public string HighlightSpriteName { get; set; }
			public SpriteType? SpriteType { get; set; }
			public Point SpriteSize { get; private set; }
			public bool LayoutVertically { get; private set; }
			public bool CenterInBackgroundSprite { get; private set; }
			public int LayoutBufferSize { get; private set; }
			public string BackgroundSpriteName { get; set; }
			public string BackgroundHighlightSpriteName { get; set; }
			public Point Location { get; set; }
			public Rect ItemLayoutRect { get; set; }
		}

		/// <summary>
		/// Parses the JSON text and deserializes each section; it is set once in the constructor
		/// and cannot be null afterwards.
		/// </summary>
		private readonly IDynamicDataProvider _dynamicDataProvider;

		public ReviewComponentDataFactory(IDynamicDataProvider dynamicDataProvider)
		{
			// Failing at construction means Create never needs to check the provider itself.
			if (dynamicDataProvider == null)
			{
				throw new ArgumentNullException("dynamicDataProvider");
			}
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// "textFormattingData", "additionalTextFormattingData" and "generalReviewBlockData" are
		/// read without a ContainsKey check. Only "reviewBlocks" is optional.
		/// </summary>
		public IReviewComponentData Create(string json)
		{
			// Each top-level value is passed on to GetFromJson below to get a typed object.
			var fromJson = _dynamicDataProvider.ToDictionary(json);

			var textFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(fromJson["textFormattingData"]);
			var additionalTextFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(fromJson["additionalTextFormattingData"]);
			// The general block data is deserialized straight to ReviewBlockData, the same type
			// the per-block entries are converted to below.
			var generalReviewBlockData = _dynamicDataProvider.GetFromJson<ReviewBlockData>(fromJson["generalReviewBlockData"]);

			var reviewBlocks = new List<IReviewBlockData>();
			// Without "reviewBlocks" the result holds an empty list, never null, so every block
			// then uses the general data alone.
			if (fromJson.ContainsKey("reviewBlocks"))
			{
				// Entries keep their JSON order, and the Select copies each one, so the list holds
				// one block per entry in that order.
				var reviewBlockPocos = _dynamicDataProvider.GetFromJson<List<ReviewBlockPOCO>>(fromJson["reviewBlocks"]);
				// ReviewBlockData properties with no source here keep their defaults.
				reviewBlocks.AddRange(reviewBlockPocos.Select(poco => new ReviewBlockData
				{
					ID = poco.ID,
					AdditionalText = poco.AdditionalText,
					AudioName = poco.AudioName,
					AdditionalAudio = poco.AdditionalAudio,
					AudioType = poco.AudioType,
					SkillName = poco.SkillName,
					SpriteName = poco.SpriteName,
					HighlightSpriteName = poco.HighlightSpriteName,
					SpriteType = poco.SpriteType,
					Text = poco.Text,
					TextFormattingData = poco.TextFormattingData,
					AdditionalTextFormattingData = poco.AdditionalTextFormattingData,
					LayoutVertically = poco.LayoutVertically,
					SpriteSize = poco.SpriteSize,
					BackgroundSpriteName = poco.BackgroundSpriteName,
					BackgroundHighlightSpriteName = poco.BackgroundHighlightSpriteName,
					Location = poco.Location,
					ItemLayoutRect = poco.ItemLayoutRect
				}).Cast<IReviewBlockData>().ToList());
			}

			// The formatting and general data are handed over as deserialized; only the block list
			// is built in this method.
			return new ReviewComponentData
			{
				TextFormattingData = textFormattingData,
				AdditionalTextFormattingData = additionalTextFormattingData,
				GeneralReviewBlockData = generalReviewBlockData,
				ReviewBlocks = reviewBlocks
			};
		}
	}
}
