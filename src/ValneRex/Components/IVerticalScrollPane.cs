using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;

namespace ValneRex.Components
{
	/// <summary>
    /// Represents a vertical scroll pane for holding menus and books.
    /// </summary>
    public interface IVerticalScrollPane: IDisposable, IVisibleComponent
    {

		/// <summary>
		/// Width of the area that shows content, which can differ from the pane width once a
		/// scrollbar is shown.
		/// </summary>
		double X { get; }

		double Y { get; }

		double Width { get; }

		double Height { get; }

		double VisibleWidth { get; }
		
		/// <summary>
		/// Lets callers tell whether the scrollbar takes up width, for example after content grows
		/// past the visible height.
		/// </summary>
		bool IsScrollbarVisible { get; }
		
		/// <summary>
        /// The sprite of the up button.
        /// </summary>
        ISprite UpButton { get; }
        
        /// <summary>
        /// The sprite of the down button.
        /// </summary>
        ISprite DownButton { get; }
        
        /// <summary>
        /// The sprite of the slider button.
        /// </summary>
        ISprite SliderButton { get; }

		/// <summary>
        /// How much to scroll when the up button is pressed (down button subtract).
        /// </summary> 
		int ScrollIncrement { get; set; }

		/// <summary>
        /// The pane's current scroll percentage.
        /// </summary> 
		double ScrollPercentage { get; }

		/// <summary>
        /// The pane's current scroll location.
        /// </summary>  
		double ScrollLocation { get; }

		/// <summary>
        /// Changes the parent of the pane (including the scroll widgets).
        /// </summary>
        /// <param name='parentSprite'>
        /// The sprite we should set as our parent.
        /// </param>        
		void ChangeParentTo(ISprite parentSprite, bool forceImmediateSpriteReorder = false);
		
		/// <summary>
        /// The scroll pane's background color.
        /// </summary>
		QuaviTix.Color PaneBackgroundColor { get; set; }
		
		/// <summary>
        /// The scrollbar's color.
        /// </summary>
		QuaviTix.Color ScrollBarColor { get; set; }
		
		/// <summary>
        /// The color of the scrollpane's mask.
        /// </summary>
		QuaviTix.Color MaskColor { get; set; }
        
	    /// <summary>
        /// Adds the item to the pane.
        /// </summary>
        /// <param name='c'>
        /// The visible component to add to the scrollpane.
        /// </param>
        /// <param name='xOffset'>
        /// The x offset of the component.
        /// </param>
        /// <param name='yOffset'>
        /// The y offset of the component.
        /// </param>
		void AddItem(IVisibleComponent c, double xOffset = 0, double yOffset = 0);
		
		/// <summary>
        /// Adds the item to the pane.
        /// </summary>
        /// <param name='c'>
        /// The visible component to add to the scrollpane.
        /// </param>
        /// <param name='offsetLoc'>
        /// The point offset of the component.
        /// </param>
		void AddItem(IVisibleComponent c, Point offsetLoc);
		
		/// <summary>
        /// Adds a centered item to the pane.
        /// </summary>
        /// <param name='c'>
        /// The visible component to add to the scrollpane.
        /// </param>
		void AddCenteredItem(IVisibleComponent c);
		
		/// <summary>
        /// After you have changed any of the locations or sizes of elements, you
		/// must recalcuate the positions and bounds of some.
        /// </summary>
		void RecalculateLocation();
        

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name='c'>
        /// The visible component to remove.
        /// </param>
        void RemoveItem(IVisibleComponent c);
        
		/// <summary>
        /// Called when they mouse wheel to set the scroll percentage.
        /// </summary>
        /// <param name='sender'>
        /// The sender of the event.
        /// </param>
        /// <param name='args'>
        /// The scroll wheel arg (scroll ticks).
        /// </param>
        void ScrollWheelMoved(object sender, ScrollWheelEventArgs args);
        
		/// <summary>
        /// Sets the scroll buttons with a specified background color.
        /// </summary>
        /// <param name='upBtn'>
        /// The sprite for up btn.
        /// </param>
        /// <param name='downBtn'>
        /// The sprite for down btn.
        /// </param>
		void SetButtonSprites(ISprite upBtn, ISprite downBtn);
		
		/// <summary>
        /// Sets the slider color.
        /// </summary>
        /// <param name='slider'>
        /// The background color for the slider.
        /// </param>
		void SetSliderColor(QuaviTix.Color slider);
		
		/// <summary>
        /// Sets the pressed color of the slider.
        /// </summary>
        /// <param name='sliderPressed'>
        /// The background color for when the slider is pressed.
        /// </param>
		void SetSliderPressedColor(QuaviTix.Color sliderPressed);
		
		/// <summary>
        /// Sets the offset for the slider.
        /// </summary>
        /// <param name='offset'>
        /// The width offset of the slider sprite.
        /// </param>
		void SetSliderWidthOffset(double offset);
		
		/// <summary>
        /// Gets the width of the scrollbar.
        /// </summary>
        /// <returns>
        /// The scroll bar width.
        /// </returns>
		double GetScrollBarWidth();

		/// <summary>
		/// Turn on screen touch scrolling
		/// </summary>
		bool TouchScrollEnabled { get; set; }

		/// <summary>
        /// Sets the scroll percentage.
        /// </summary>
        /// <param name='percentage'>
        /// The percent to scroll to.
        /// </param>
		void SetScrollPercentage(double percentage);
		
		/// <summary>
        /// Sets the scroll by the postion
        /// </summary>
        /// <param name='posY'>
        /// The position you want the contents of the pane to be at the bottom of, in a scroll up situation
        /// The top of the screen in a scroll down situation
        /// </param>
		void SetScrollByPosition(double posY);
		
		/// <summary>
		/// Activates smooth scrolling
		/// </summary>
		/// <param name='scrollLoc'>
		/// The position to scroll to.
		/// </param>
		/// <param name='scrollTimeInMs'>
		/// Scroll time in ms.
		/// </param>
		/// <param name='offsetFromTop'>
		/// The position you want the resulting scroll to be at the bottom of, in a scroll up situation
        /// The top of the screen in a scroll down situation.
		/// </param>
		WaitEvent SmoothScrollTo(double scrollLoc, float scrollTimeInMs = 1500f, double offsetFromTop = 80);
		
		/// <summary>
        /// Call after adding a widget to the base scrollpane
        /// to update the maximum scroll location
        /// </summary>
		void UpdateMaxScrollLoc();
    }
}
