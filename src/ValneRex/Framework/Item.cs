using ValneRex.Sprites;
using System;

namespace ValneRex.Framework
{
	/// <summary>
	/// The base class for items that can occupy a game element slot on the stage.
	/// </summary>
	public abstract class Item
	{
		/// <summary>
		/// Every argument is optional, so an item with nothing set is valid. Audio takes only a
		/// name, so it has no conflict check.
		/// </summary>
		protected Item(string text = null, string audioMediaName = null, string graphicMediaName = null, IGraphic graphicMedia = null, string animationMediaName = null, IAnimation animationMedia = null, string videoMediaName = null, IVideo videoMedia = null, string additionalText = null)
		{
			// Properties are set before the checks, but a throw still leaves no constructed item.
			// The public setters later bypass these checks.
			Text = text;
			AudioMediaName = audioMediaName;
			GraphicMediaName = graphicMediaName;
			GraphicMedia = graphicMedia;
			AnimationMediaName = animationMediaName;
			AnimationMedia = animationMedia;
			VideoMediaName = videoMediaName;
			VideoMedia = videoMedia;
			AdditionalText = additionalText;

			// A name and an object for the same media kind exclude each other. A null or empty
			// name counts as unset, so an empty name beside an object passes.
			if (!String.IsNullOrEmpty(graphicMediaName) && graphicMedia != null)
				throw new ArgumentException("Both GraphicMediaName and GraphicMedia were specified. Only one or the other can be set.");

			if (!String.IsNullOrEmpty(animationMediaName) && animationMedia != null)
				throw new ArgumentException("Both AnimationMediaName and AnimationMedia were specified. Only one or the other can be set.");

			if (!String.IsNullOrEmpty(videoMediaName) && videoMedia != null)
				throw new ArgumentException("Both VideoMediaName and VideoMedia were specified. Only one or the other can be set.");
		}

		/// <summary>
		/// Text, such as a welcome message, object label, or order information.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// The name of an audio media clip to be played on this item.  For example, a welcome
		/// greeting, a response to a phrase, order information, etc.
		/// </summary>
		public string AudioMediaName { get; set; }

		/// <summary>
		/// The graphic item's name.  Used to download the item from the content server and load the
		/// item from the user's local cache.
		/// </summary>
		public string GraphicMediaName { get; set; }

		/// <summary>
		/// A reference to an actual graphic object that is not downloaded from the content server.
		/// </summary>
		public IGraphic GraphicMedia { get; set; }

		/// <summary>
		/// The animation item's name.  Used to download the item from the content server and load
		/// the item from the user's local cache.
		/// </summary>
		public string AnimationMediaName { get; set; }

		/// <summary>
		/// A reference to an actual animation object that is not downloaded from the content
		/// server.
		/// </summary>
		public IAnimation AnimationMedia { get; set; }

		/// <summary>
		/// The video item's name.  Used to download the item from the content server and load
		/// the item from the user's local cache.
		/// </summary>
		public string VideoMediaName { get; set; }

		/// <summary>
		/// A reference to an actual video object that is not downloaded from the content
		/// server.
		/// </summary>
		public IVideo VideoMedia { get; set; }

		/// <summary>
		/// An additional label/callback sometimes used in conjunction with an interaction with
		/// a user.
		/// </summary>
		public string AdditionalText { get; set; }
	}
}
