using System;
using ValneRex.Sprites;
using QuaviTix;
using System.Collections.Generic;

namespace ValneRex.Components
{
	/// <summary>
    /// Represents a word split stater where a separator line can be dragged to different locations, splitting the characters.
    /// </summary>
    public interface IWordSplitter: IDisposable, IVisibleComponent, IDownloadable
    {
		/// <summary>
		/// Raised whenever the separator press begins.
		/// </summary>
		event EventHandler<SeparatorMoveEventArgs> SeparatorPressBegan;

		/// <summary>
		/// Raised whenever the separator press ends.
		/// </summary>
		event EventHandler<SeparatorMoveEventArgs> SeparatorPressEnded;

		/// <summary>
		/// Raised whenever the separator press is moved.
		/// </summary>
		event EventHandler<SeparatorMoveEventArgs> SeparatorPressMoved;

		/// <summary>
		/// Layout this instance.
		/// </summary>
		void Layout();

        /// <summary>
        /// The font family.
        /// </summary>
        /// <value>
        /// An FontFamily to set.
        /// </value>
        FontFamily FontFamily { get; set; }

        /// <summary>
        /// Font size.
        /// </summary>
        /// <value>
        /// The size to set.
        /// </value>
		double FontSize { get; set; }
        
        /// <summary>
        /// Font color. Default is black.
        /// </summary>
        /// <value>
        /// The color to set.
        /// </value>
		Common.Color FontColor { get; set; } 

        /// <summary>
        /// The word split locations on the screen.
        /// </summary>
        /// <returns>
        /// An Point to return.
        /// </returns>
		Point SeparatorLocation { get; }

		/// <summary>
		/// Left and top of the splitter (its Location), and the size of the word with its
		/// separator, known once it is downloaded and laid out.
		/// </summary>
		double X { get; }

		double Y { get; }

		double Width { get; }

		double Height { get; }

		/// <summary>
		/// Width of a single separator
		/// </summary>
		double SeparatorWidth { get; }

		/// <summary>
		/// Height of a single separator
		/// </summary>
		double SeparatorHeight { get; }

		/// <summary>
		/// Starts flashing separator.
		/// </summary>
		void StartFlashingSeparator();

		/// <summary>
		/// Stops flashing separator.
		/// </summary>
		void StopFlashingSeparator();

		/// <summary>
		/// Highlights the separator.
		/// </summary>
		void HighlightSeparator();

        /// <summary>
        /// Shows the separator.
        /// </summary>
        void ShowSeparator();

        /// <summary>
        /// Hides the separator.
        /// </summary>
        void HideSeparator();

		/// <summary>
		/// UnHighlights the separator.
		/// </summary>
		void UnhighlightSeparator();

		/// <summary>
		/// Snaps separator to start
		/// </summary>
		void SnapSeparatorToStart();

		/// <summary>
		/// Characters in this WordSplitter.
		/// </summary>
		List<Character> Characters { get; }

		/// <summary>
		/// The Width and Height of indentation from top left of character rectangle to the word top left.
		/// </summary>
		Point WordLocationAdjustment { get; set; }
	}
}
