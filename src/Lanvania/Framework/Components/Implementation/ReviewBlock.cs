using Assets.Source.Framework.Components.Implementation.CommonData;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System.Collections.Generic;
using System;
using QuaviTix;

namespace Lanvania.Framework.Components.Implementation
{
	/// <summary>
	/// A review block is a container consisting of an assessment item, title text, and
	/// the background sprite that all make up the review block
	/// </summary>
	public class ReviewBlock : AssessmentItem, IReviewBlock
	{
		bool _isLayoutCompleted;

		/// <summary>
		/// Initializes a new instance of the <see cref="Lanvania.Framework.Components.Implementation.ReviewBlock"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="assessmentItems">Assessment items.</param>
		/// <param name="gameObject">Game object.</param>
		/// <param name="mediaSet">Media set.</param>
		/// <param name="audioFactory">Audio factory.</param>
		/// <param name="rectangleFactory">Rectangle factory.</param>
		/// <param name="graphicFactory">Graphic factory.</param>
		/// <param name="animationFactory">Animation factory.</param>
		/// <param name="parent">Parent.</param>
		public ReviewBlock(IReviewBlockData data, List<IAssessmentItem> assessmentItems, GameObjectBase gameObject,
		                   IMediaSet mediaSet, IAudioFactory audioFactory, IRectangleFactory rectangleFactory,
						   IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, ISprite parent = null) 
			: base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, parent)
		{
		    ReviewBlockData = data;
		    AssessmentItems = assessmentItems;

			// Later entries with the same key replace earlier ones. The audio is created on
			// demand, not preloaded.
			if (data.AdditionalAudio != null)
			{
				foreach (KeyValuePair<string, string> additionalAudio in data.AdditionalAudio)
				{
					AdditionalAudio[additionalAudio.Key] = audioFactory.Create(mediaSet, additionalAudio.Value, ValneRex.Enum.AudioType.EffectAudio, AudioRequirement.OnDemand);
				}
			}
			Container.Location = data.Location;
		}

		/// <summary>
		/// Gets or sets the review block data.
		/// </summary>
		/// <value>The review block data.</value>
		public IReviewBlockData ReviewBlockData { get; set; }

		/// <summary>
		/// Gets or sets the layout rect.
		/// </summary>
		/// <value>The layout rect.</value>
		public Rect LayoutRect { get; set; }

		/// <summary>
		/// Gets the assessment items.
		/// </summary>
		/// <value>The assessment items.</value>
		public List<IAssessmentItem> AssessmentItems { get; set; }

		/// <summary>
		/// Layouts the review block when downloaded.
		/// </summary>
		public override void Layout()
		{
			// Layout reads sprite and text sizes, so it requires downloaded media.
			if (!IsDownloaded)
			{
				throw new InvalidOperationException(
					"Cannot call Layout if the sprites for the ReviewBlock are not downloaded first");
			}

			double containerWidth = 0.0;
			double containerHeight = 0.0;
			double textWidth = 0.0;
			double textHeight = 0.0;

			Rect layoutRect = new Rect();
			if (BackgroundSprite != null)
			{
				containerWidth = BackgroundSprite.Width;
				containerHeight = BackgroundSprite.Height;
			}
			// A non-default item rect replaces the background size and also supplies the origin.
			// Otherwise items are placed from (0,0).
			if (ReviewBlockData.ItemLayoutRect != default(Rect))
			{
				layoutRect = ReviewBlockData.ItemLayoutRect;
				containerWidth = layoutRect.Width;
				containerHeight = layoutRect.Height;
			}

			if (Text != null)
			{
				textWidth = Text.Width;
				textHeight = Text.Height;
				Text.Visible = true;
				// The title is centred horizontally at the top of the rect. For example, a width
				// of 400 and text width of 100 give X + 150.
				Text.Location = new Point(layoutRect.X + (containerWidth / 2 - textWidth / 2), layoutRect.Y);
			}

			// Adjust the layout rect to account for text
			// Set the parent to the background sprite

			if (AssessmentItems.Count > 0)
			{
				foreach (IAssessmentItem item in AssessmentItems)
				{
					// The review block pattern assumes that a review block is just a container for
					// assessment items so the blocks themselves do not support background sprites.
					if (item.BackgroundSprite != null)
					{
						// Change the parent of the background sprite children to the background sprite's parent
						List<ISprite> children = new List<ISprite>();
						// The children are copied first so that reparenting does not change the
						// collection being iterated.
						children.AddRange(item.BackgroundSprite.Children);
						foreach (ISprite child in children)
						{
							child.ChangeParentTo(item.BackgroundSprite.ParentSprite, false);
						}
						// The item's background is removed and the item laid out again without it,
						// because the block supplies the backdrop.
						item.BackgroundSprite.Dispose();
						item.BackgroundSprite = null;
						item.Layout();
					}
				    if (BackgroundSprite != null) {
				        // A highlight sprite takes precedence as the parent. With no background,
				        // items go straight into the block's container.
				        ISprite parent = BackgroundSprite.HighlightSprite ?? BackgroundSprite;
                        item.Container.ChangeParentTo(parent);
                    } else {
                        item.Container.ChangeParentTo(Container);
                    }
				    item.Disable();

				}
				// Items fill the space below the title. For example, a height of 300 with 40-high
				// text gives a 260-high rect starting 40 lower.
				layoutRect = new Rect(layoutRect.X, layoutRect.Y + textHeight, containerWidth, containerHeight - textHeight);
				LayoutAssessmentItemsInRect(AssessmentItems, layoutRect, true);
			}

			MediaContainer.Width = containerWidth;
			MediaContainer.Height = containerHeight;

			Container.Width = containerWidth;
			Container.Height = containerHeight;

			// This is set only after layout succeeds. ReviewComponent polls it to decide
			// readiness.
			_isLayoutCompleted = true;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Lanvania.Framework.Components.Implementation.ReviewBlock"/> is layout completed.
		/// </summary>
		/// <value><c>true</c> if is layout completed; otherwise, <c>false</c>.</value>
		public bool IsLayoutCompleted
		{
			get
			{
				return _isLayoutCompleted;
			}
		}
	}
}
